/*
 * Draws a sprite from a sheet of animations picked by AnimationKey and moves it either on the map
 * or in battle. On the map, Move and RandomMove step realPosition (world coordinates) one axis per
 * call, and LockToMap turns it into the screen Position. In battle a turn is a chain driven each
 * frame by Update and CheckMove: TriggerMove or TriggerSkill set a destination, and CheckMove
 * eases there through BattleMove. TriggerAnimation then plays the action, CheckAnimation and
 * CheckHitEffect wait for it and for the hit effect, and ReturnHome walks back and sets TurnDone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using test.GameComponents;
using test.TileEngine;
using test.GameScreens;

namespace test.SpriteClasses
{
    public class AnimatedSprite : Sprite
    {
        // Constant for defining how far sprite should move in front of target
        private const int SKILLSTOPDISTANCE = 100;

        // Holds the collection of animations contained in the source texture
        private List<Animation> animations = new List<Animation>();

        // Holds the speed at which the sprite's position changes
        private float speed = 3f;

        private bool allowRandomWalk;
        /// <summary>
        /// Used as an index into animations through an int cast, so the list must hold an entry for
        /// every AnimationKey value in use, such as Down, Trigger and Special.
        /// </summary>
        private AnimationKey currentAnimation;
        private AnimationKey originalAnimation;
        /// <summary>
        /// savedAnimation and savedFrame hold the pose in use before TriggerAnimation switched to
        /// an attack or skill animation. CheckAnimation and ReturnHome restore from them.
        /// </summary>
        private AnimationKey savedAnimation;
        private int savedFrame;

        /// <summary>
        /// Frames advance in Update only while this is true; battle movement sets it so the sprite
        /// animates while travelling.
        /// </summary>
        private bool isAnimating;
        /// <summary>
        /// True from TriggerAnimation until CheckAnimation sees the last frame. It also stops a
        /// second TriggerAnimation call from overwriting the saved pose.
        /// </summary>
        private bool animationTriggered;
        /// <summary>
        /// True from the end of the action animation until ReturnHome reaches the starting
        /// position. CheckMove stays idle while it is set.
        /// </summary>
        private bool returnTriggered;

        // For triggering sprite events
        private int spriteEvent = 0;
        private string dialogue;

        // For random walk sprites
        private int randomWalk = 0;
        private int distanceTraveled = 0;
        /// <summary>
        /// The current random-walk target. RandomMove snaps onto it on arrival and then draws a new
        /// one.
        /// </summary>
        private Vector2 randomDest;
        /// <summary>
        /// Width and height of the box, measured from originalPosition, in which new random
        /// destinations are drawn. Both must be non-negative because Random.Next throws on a
        /// negative bound.
        /// </summary>
        private Vector2 randomArea;

        // Vector to keep track of where to move in battle
        private Vector2 destinationVector;
        private bool skillTriggered;

        // For randomwalks
        private Random rand;
        /// <summary>
        /// The sheet passed to the constructor. A skill replaces texture with an effect sheet, and
        /// this one is put back afterwards.
        /// </summary>
        private Texture2D defaultTexture;

        /// <summary>
        /// Width, height and center come from the Down animation's frame, so animations must
        /// contain an entry at that index or construction throws.
        /// </summary>
        public AnimatedSprite(Game game, Texture2D texture, List<Animation> animations) : base(game, texture)
        {
            this.spriteBatch = Game1.spriteBatch;
            this.animations = animations;
            currentAnimation = AnimationKey.Down;
            originalAnimation = AnimationKey.Down;
            isAnimating = false;
            width = this.animations[(int)currentAnimation].FrameWidth;
            height = this.animations[(int)currentAnimation].FrameHeight;
            center = new Vector2(this.width / 2, this.height / 2);
            rand = new Random();
            randomDest = new Vector2();
            randomArea = new Vector2();
            destinationVector = new Vector2();
            randomWalk = 0;
            distanceTraveled = 0;
            animationTriggered = false;
            returnTriggered = false;
            defaultTexture = texture;
            AllowRandomWalk = true;
        }

        /// <summary>
        /// Skill users stop 100 px from their own start, toward the inside of the screen. With a
        /// viewport 800 wide the cut-off is 680, so an original X of 200 gives 300 and one of 700
        /// gives 600.
        /// </summary>
        public int SkillStopX
        {
            get
            {
                if (this.OriginalPosition.X < Engine.ViewportWidth * .85)
                {
                    return (int)this.OriginalPosition.X + SKILLSTOPDISTANCE;
                }
                else
                {
                    return (int)this.OriginalPosition.X - SKILLSTOPDISTANCE;
                }   
            }
        }

        /// <summary>
        /// Returns the list itself, so frame changes made through it, as CheckAnimation makes, act
        /// on the sprite's own animations.
        /// </summary>
        public List<Animation> Animation
        {
            get { return animations; }
            set
            {
                animations = value;
            }
        }

        public string Dialogue
        {
            get { return dialogue; }
            set
            {
                dialogue = value;
            }
        }

        public int SpriteEvent
        {
            get { return spriteEvent; }
            set { spriteEvent = value; }
        }

        public Vector2 RandomDest
        {
            get { return randomDest; }
            set { randomDest = value; }
        }

        public int RandomWalk
        {
            get { return randomWalk; }
            set { randomWalk = value; }
        }

        public Vector2 RandomArea
        {
            get { return randomArea; }
            set { randomArea = value; }
        }

        public bool AllowRandomWalk { get => allowRandomWalk; set => allowRandomWalk = value; }

        public float Speed
        {
            get { return speed; }
            // Clamp between 0.1 and 10
            set { speed = MathHelper.Clamp(value, 0.1f, 10f); } 
        }

        public int DistanceTraveled
        {
            get { return distanceTraveled; }
            set { distanceTraveled = value; }
        }

        public Vector2 DestinationVector
        {
            get { return destinationVector; }
            set { destinationVector = value; }
        }

        public bool IsAnimating
        {
            get { return isAnimating; }
            set { isAnimating = value; }
        }

        public AnimationKey CurrentAnimation
        {
            get { return currentAnimation; }
            set { currentAnimation = value; }
        }

        public AnimationKey OriginalAnimation
        {
            get { return originalAnimation; }
            set { originalAnimation = value; }
        }

        public bool ReturnTriggered
        {
            get { return returnTriggered; }
            set { returnTriggered = value; }
        }

        /// <summary>
        /// Read-only from outside: only TriggerAnimation sets it and only CheckAnimation clears it.
        /// </summary>
        public bool AnimationTriggered
        {
            get { return animationTriggered; }
        }

        public bool SkillTriggered { get => skillTriggered; set => skillTriggered = value; }

        /// <summary>
        /// Updates the sprite's current animation and animation pusher
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // CheckHitEffect runs before CheckAnimation so a finished hit effect is cleared in the
            // same frame in which the return branch tests MoveEffect for null. Frames then advance
            // only if the sprite is still animating.
            base.Update(gameTime);
            CheckHitEffect();
            CheckAnimation();
            if (isAnimating)
                animations[(int)currentAnimation].Update(gameTime);
        }

        /// <summary>
        /// Copies world coordinates to the drawn position with no camera offset. Battle movement
        /// calls it after every step so Position follows realPosition directly.
        /// </summary>
        public void syncPositions()
        {
            position = realPosition;
        }

        /// <summary>
        /// Steps realPosition by Session.Camera.Speed on one axis per call, vertical first, facing
        /// the way it moves. It returns true once both axes are within half a step, snapping to the
        /// target. With speed 4 and only Y to cover from 100 to 110, the first call reaches 104 and
        /// the second 108, which is 2 away, so it snaps to 110 and returns true.
        /// </summary>
        public bool Move(Vector2 vector)
        {
            // Vertical check
            if (MathHelper.Distance(realPosition.Y, vector.Y) > Session.Camera.Speed / 2)
            {
                if (realPosition.Y < vector.Y)
                {
                    realPosition.Y += Session.Camera.Speed;
                    currentAnimation = AnimationKey.Down;
                }
                else
                {
                    realPosition.Y -= Session.Camera.Speed;
                    currentAnimation = AnimationKey.Up;
                }
            } else if (MathHelper.Distance(realPosition.X, vector.X) > Session.Camera.Speed / 2)
            // Horizontal check
            {
                if(realPosition.X < vector.X)
                {
                    realPosition.X += Session.Camera.Speed;
                    currentAnimation = AnimationKey.Right;
                }
                else
                {
                    realPosition.X -= Session.Camera.Speed;
                    currentAnimation = AnimationKey.Left;
                }
            }

            // Locks camera if it is main character
            if (this.SpriteName == "MainCharacter")
            
            {
                // The main character drags the camera so the sprite sits at the viewport centre
                // before LockCamera runs.
                Session.Camera.Position.X = realPosition.X - Engine.ViewportWidth / 2;
                Session.Camera.Position.Y = realPosition.Y - Engine.ViewportHeight / 2;
                Session.Camera.LockCamera();
            }

            // Check if move is done
            if (MathHelper.Distance(realPosition.X, vector.X) <= Session.Camera.Speed / 2 
                && MathHelper.Distance(realPosition.Y, vector.Y) <= Session.Camera.Speed / 2)
            {
                realPosition = vector;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Skill approach: moves only toward smaller X, one Camera.Speed per call. It reports
        /// arrival once within one step, snapping to skillPosX, and never touches Y.
        /// </summary>
        public bool BattleMove(int skillPosX)
        {
            // Horizontal check only (for skills)
            if (realPosition.X > skillPosX)
            {
                realPosition.X -= Session.Camera.Speed;
            }

            // Check if move is done
            if (MathHelper.Distance(realPosition.X, skillPosX) <= Session.Camera.Speed)
            {
                realPosition.X = skillPosX;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each call moves one fifth of slopeVector on each axis toward vector. Callers pass the
        /// remaining absolute offset, so the steps shrink near the target: from 100 px away in X
        /// the remaining distance goes 80, 64, 51.2 and so on until it is within Camera.Speed, and
        /// then it snaps. Movement needs X to differ from the target; with X equal, only the
        /// arrival check runs.
        /// </summary>
        public bool BattleMove(Vector2 vector, Vector2 slopeVector)
        {
            // Horizontal check
            if (realPosition.X > vector.X)
            {
                if (MathHelper.Distance(realPosition.Y, vector.Y) > Session.Camera.Speed || MathHelper.Distance(realPosition.X, vector.X) > Session.Camera.Speed)
                {
                    if (realPosition.Y < vector.Y)
                    {
                        realPosition.X -= slopeVector.X / 5;
                        realPosition.Y += slopeVector.Y / 5;
                    }
                    else if (realPosition.Y > vector.Y)
                    {
                        realPosition.X -= slopeVector.X / 5;
                        realPosition.Y -= slopeVector.Y / 5;
                    }
                    else
                    {
                        realPosition.X -= slopeVector.X / 5;
                    }
                }
            }
            else if (realPosition.X < vector.X)
            {
                if (MathHelper.Distance(realPosition.Y, vector.Y) > Session.Camera.Speed || MathHelper.Distance(realPosition.X, vector.X) > Session.Camera.Speed)
                {
                    if (realPosition.Y < vector.Y)
                    {
                        realPosition.X += slopeVector.X / 5;
                        realPosition.Y += slopeVector.Y / 5;
                    }
                    else if (realPosition.Y > vector.Y)
                    {
                        realPosition.X += slopeVector.X / 5;
                        realPosition.Y -= slopeVector.Y / 5;
                    }
                    else
                    {
                        realPosition.X += slopeVector.X / 5;
                    }
                }
            }

            // Check if move is done
            if (MathHelper.Distance(realPosition.X, vector.X) <= Session.Camera.Speed
                && MathHelper.Distance(realPosition.Y, vector.Y) <= Session.Camera.Speed)
            {
                realPosition = vector;
                return true;
            }
            return false;
        }

        public void RandomMove(AnimatedSprite mainChar)
        {
            // Collision check so random walking does not step onto the main character
            float tempX = realPosition.X + Session.Camera.Speed;
            float tempX1 = realPosition.X - Session.Camera.Speed;
            float tempY = realPosition.Y + Session.Camera.Speed;
            float tempY1 = realPosition.Y - Session.Camera.Speed;
            // Kept to detect a call in which nothing moved, either because the sprite was blocked
            // or was already there.
            Vector2 oldVector = realPosition;

            // Moves on one axis per call, in the priority down, up, right, left. A step is held
            // back when it would land within 50 px of the main character on that axis, on the near
            // side. It still goes ahead if the sprite is outside the band from 50 px before to 50
            // px after the main character on the other axis. A blocked vertical step does not fall
            // through to a horizontal one.
            if (realPosition.Y < randomDest.Y
    && MathHelper.Distance(realPosition.Y, randomDest.Y) > Session.Camera.Speed)
            {
                if ((MathHelper.Distance(tempY, mainChar.RealPosition.Y) < 50)
                && (tempY < mainChar.RealPosition.Y))
                {
                    if (realPosition.X >= mainChar.RealPosition.X + 50 || realPosition.X < mainChar.RealPosition.X - 50)
                    {
                        realPosition.Y += Session.Camera.Speed;
                        currentAnimation = AnimationKey.Down;
                    }
                }
                else
                {
                    realPosition.Y += Session.Camera.Speed;
                    currentAnimation = AnimationKey.Down;
                }
            }
            else if (realPosition.Y >= randomDest.Y
            && MathHelper.Distance(realPosition.Y, randomDest.Y) > Session.Camera.Speed)
            {
                if ((MathHelper.Distance(tempY1, mainChar.RealPosition.Y) < 50)
                && (tempY1 > mainChar.RealPosition.Y))
                {
                    if (realPosition.X >= mainChar.RealPosition.X + 50 || realPosition.X < mainChar.RealPosition.X - 50)
                    {
                        realPosition.Y -= Session.Camera.Speed;
                        currentAnimation = AnimationKey.Up;
                    }
                }
                else
                {
                    realPosition.Y -= Session.Camera.Speed;
                    currentAnimation = AnimationKey.Up;
                }
            }
            else if (realPosition.X < randomDest.X
            && MathHelper.Distance(realPosition.X, randomDest.X) > Session.Camera.Speed)
            {
                if ((MathHelper.Distance(tempX, mainChar.RealPosition.X) < 50)
                && (tempX < mainChar.RealPosition.X))
                {
                    if (realPosition.Y >= mainChar.RealPosition.Y + 50 || realPosition.Y < mainChar.RealPosition.Y - 50)
                    {
                        realPosition.X += Session.Camera.Speed;
                        currentAnimation = AnimationKey.Right;
                    }
                }
                else
                {
                    realPosition.X += Session.Camera.Speed;
                    currentAnimation = AnimationKey.Right;
                }
            }
            else if (realPosition.X >= randomDest.X
            && MathHelper.Distance(realPosition.X, randomDest.X) > Session.Camera.Speed)
            {
                if ((MathHelper.Distance(tempX1, mainChar.RealPosition.X) < 50)
                && (tempX1 > mainChar.RealPosition.X))
                {
                    if (realPosition.Y >= mainChar.RealPosition.Y + 50 || realPosition.Y < mainChar.RealPosition.Y - 50)
                    {
                        realPosition.X -= Session.Camera.Speed;
                        currentAnimation = AnimationKey.Left;
                    }
                }
                else
                {
                    realPosition.X -= Session.Camera.Speed;
                    currentAnimation = AnimationKey.Left;
                }
            }
            // On arrival the sprite snaps to the target and draws a new one in [originalPosition,
            // originalPosition + randomArea). With origin (200, 300) and area (64, 32), X falls in
            // 200 to 263 and Y in 300 to 331.
            if (MathHelper.Distance(realPosition.X, randomDest.X) <= Session.Camera.Speed
            && MathHelper.Distance(realPosition.Y, randomDest.Y) <= Session.Camera.Speed)
            {
                realPosition = randomDest;
                randomDest.X = originalPosition.X + rand.Next((int)randomArea.X);
                randomDest.Y = originalPosition.Y + rand.Next((int)randomArea.Y);
            }
            // A blocked or stalled sprite gets a fresh destination, so it does not keep pushing
            // toward the main character.
            if (oldVector.Equals(realPosition))
            {
                randomDest.X = originalPosition.X + rand.Next((int)randomArea.X);
                randomDest.Y = originalPosition.Y + rand.Next((int)randomArea.Y);
            }
        }

        /// <summary>
        /// The size of one frame of the first animation, not of the whole sheet.
        /// </summary>
        public override Vector2 ReturnTextureSize()
        {
            return new Vector2(this.Animation[0].FrameWidth,this.Animation[0].FrameHeight);
        }

        /// <summary>
        /// Draws the animations of the AnimatedSprite 
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // Draw the sprite
            spriteBatch.Draw(texture, new Vector2((int)Position.X, (int)Position.Y),
                animations[(int)currentAnimation].CurrentFrameRect, Tint, 0, Vector2.Zero,
                1f, SpriteEffects.None, 0);
            base.Draw(gameTime);
        }

        /// <summary>
        /// Recomputes the screen X or Y as world position minus camera only when the camera sits at
        /// that map edge, or when the sprite is left of or above the viewport centre. Otherwise the
        /// screen coordinate keeps its current value while the camera scrolls.
        /// </summary>
        public void LockToMap(Vector2 playerPosition)
        {
            // X
            if (Session.Camera.Position.X >= TileMap.WidthInPixels - Engine.ViewportWidth
                || Session.Camera.Position.X <= 0
                || position.X < Engine.ViewportWidth / 2)
            {
                position.X = (realPosition.X - Session.Camera.Position.X);
            }

            // Y
            if (Session.Camera.Position.Y >= TileMap.HeightInPixels - Engine.ViewportHeight
                    || Session.Camera.Position.Y <= 0
                    || position.Y < Engine.ViewportHeight / 2)
            {
                position.Y = (realPosition.Y - Session.Camera.Position.Y);
            }
        }

        /// <summary>
        /// Saves the current pose and starts the action animation once per action. Attacks play the
        /// Trigger slot of the normal sheet, and skills play the Special slot of a sheet swapped in
        /// for the effect.
        /// </summary>
        public void TriggerAnimation()
        {
            if (!animationTriggered)
            {
                
                // Save animation
                savedAnimation = currentAnimation;
                savedFrame = this.Animation[(int)savedAnimation].CurrentFrame;

                isAnimating = true;
                if (this.MoveString.Contains("Attack"))
                {
                    currentAnimation = AnimationKey.Trigger;
                }
                else
                {
                    Game1.audioManager.PlayUseSkillSound();
                    // The move name is the trimmed second '|'-separated field, so a MoveString of
                    // "A | B" looks up "B". Item1 of that entry names the effect sheet, which is
                    // loaded as BattleSprites/ plus SpriteName plus that name.
                    string effectString = BattleScreen.moveDictionary[this.MoveString.Split('|')[1].Trim()].Item1;
                    Tuple<string, int> tuple = BattleScreen.animationDictionary[effectString];

                    this.texture = Game.Content.Load<Texture2D>("BattleSprites/" + this.SpriteName + effectString);
                    currentAnimation = AnimationKey.Special;

                }
                animationTriggered = true;
            }
        }

        /// <summary>
        /// The action ends as soon as the frame index reaches FrameCount - 1. Skills fire their hit
        /// effect at that point, while attacks fired theirs on arrival in CheckMove. The return
        /// branch then waits until MoveEffect is null, and after that it restores the default
        /// texture and the saved pose each frame and steps home through ReturnHome.
        /// </summary>
        protected void CheckAnimation()
        {
            if (animationTriggered)
            {
                if (this.Animation[(int)currentAnimation].CurrentFrame == this.Animation[(int)currentAnimation].FrameCount - 1)
                {
                    animationTriggered = false;
                    isAnimating = false;
                    returnTriggered = true;

                    if (!this.MoveString.Contains("Attack"))
                        TriggerHitEffect();
                }
            }
            else if (returnTriggered && MoveEffect == null)
            {
                // Return texture back to original, reset animation key and frames
                texture = defaultTexture;
                // On the first pass this rewinds the action animation, so its next use starts at
                // frame 0.
                Animation[(int)currentAnimation].CurrentFrame = 0;
                this.currentAnimation = savedAnimation;
                this.Animation[(int)currentAnimation].CurrentFrame = savedFrame;
                ReturnHome();
            }
        }

        /// <summary>
        /// Only one hit effect runs at a time. Item3 of the move entry is a sound name, and Item2
        /// names an animationDictionary entry that gives the effect sheet and its frame count.
        /// EnemySprite must already be set, as TriggerSkill sets it.
        /// </summary>
        public void TriggerHitEffect()
        {
            if (MoveEffect == null)
            {
                string soundString = BattleScreen.moveDictionary[this.MoveString.Split('|')[1].Trim()].Item3;
                // Play the move's sound if it has one
                if (soundString != "")
                    Game1.audioManager.PlaySpecifiedSound(soundString);
                Tuple<string, int> tuple = BattleScreen.animationDictionary[BattleScreen.moveDictionary[this.MoveString.Split('|')[1].Trim()].Item2];
                // Load the hit effect sprite
                Texture2D hitEffecttexture = Game.Content.Load<Texture2D>("BattleEffects/" + tuple.Item1);
                // The frame width passed on is the sheet width divided by the frame count, so a
                // 640 px sheet with 8 frames gives 80 px.
                MoveEffect = new HitEffect(this.myGame, hitEffecttexture, tuple.Item2,
                hitEffecttexture.Width / tuple.Item2, hitEffecttexture.Height);
                Vector2 tempVec = Vector2.Zero;

                // Centres the effect on EnemySprite: a non-animated enemy at X 300 and 200 wide,
                // with an 80 px effect, gives 300 + 100 - 40 = 360. For animated enemies the
                // offset uses a quarter of the effect width when the effect is narrower, and three
                // quarters of the enemy width when it is wider.
                if (MoveEffect.Width < EnemySprite.Width)
                    if (EnemySprite is AnimatedSprite)
                        tempVec.X = EnemySprite.Position.X + (EnemySprite.Width / 2) - (this.MoveEffect.Width / 4);
                    else
                        tempVec.X = EnemySprite.Position.X + (EnemySprite.Width / 2) - (this.MoveEffect.Width / 2);
                else if (MoveEffect.Width > EnemySprite.Width)
                    if (EnemySprite is AnimatedSprite)
                        tempVec.X = EnemySprite.Position.X - (this.MoveEffect.Width / 2) + (float)(EnemySprite.Width * (.75));
                    else
                        tempVec.X = EnemySprite.Position.X - (this.MoveEffect.Width / 2) + (EnemySprite.Width / 2);
                else
                    tempVec.X = EnemySprite.Position.X;

                if (MoveEffect.Height < EnemySprite.Height)
                    tempVec.Y = EnemySprite.Position.Y + (EnemySprite.Height / 2) - (this.MoveEffect.Height / 2);
                else if (MoveEffect.Height > EnemySprite.Height)
                    tempVec.Y = EnemySprite.Position.Y - (this.MoveEffect.Height / 2) + (EnemySprite.Height / 2);
                else
                    tempVec.Y = EnemySprite.Position.Y;

                MoveEffect.Position = tempVec;
            }
        }

        /// <summary>
        /// When the effect finishes, the enemy takes the hit with this sprite as the hitter.
        /// Clearing MoveEffect then lets CheckAnimation begin the walk back.
        /// </summary>
        public void CheckHitEffect()
        {
            if (MoveEffect != null)
            {
                if (MoveEffect.FinishedAnimation)
                {
                    if (EnemySprite != null)
                    {
                        EnemySprite.TriggerHit(this);
                    }
                    MoveEffect = null;
                }
            }
        }

        /// <summary>
        /// Called each frame while returning, it returns false while still travelling and eases
        /// toward OriginalPosition by the remaining offset. On arrival it ends the action: it
        /// clears the return flag, restores the saved animation at frame 0 and the default texture,
        /// and sets TurnDone. The exact comparison is reached because BattleMove snaps onto the
        /// target.
        /// </summary>
        public bool ReturnHome()
        {
            if (this.Position != this.OriginalPosition)
            {
                IsAnimating = true;

                this.BattleMove(this.OriginalPosition, new Vector2(Math.Abs(this.Position.X - this.OriginalPosition.X),
                                                                       Math.Abs(this.Position.Y - this.OriginalPosition.Y)));
                syncPositions();
                return false;
            }
            else
            {
                IsAnimating = false;
                returnTriggered = false;
                currentAnimation = savedAnimation;
                this.Animation[(int)currentAnimation].CurrentFrame = 0;
                texture = defaultTexture;
                this.TurnDone = true;
                return true;
            }
        }

        /// <summary>
        /// A target that is itself animated is approached to its exact position; other targets use
        /// the offset shown below.
        /// </summary>
        public override void TriggerMove(Sprite target, string moveString)
        {
            base.TriggerMove(target, moveString);
            if (target is AnimatedSprite)
            {
                // Makes sprites get right next to each other
                DestinationVector = target.Position;
            } else
            {
                // Example: a target at (100, 200) with a 150x120 texture and an own frame 64
                // high gives (230, 256).
                DestinationVector = new Vector2(target.Position.X + target.Texture.Width - 20,
                    target.Position.Y + target.Texture.Height - Height);
            }
        }

        // Only for animated sprites (for now)
        public override void TriggerSkill(Sprite target, string moveString)
        {
            // Does not call the base method; it sets the move state and target itself. The
            // destination is SkillStopX on the sprite's own starting row, so a skill user steps
            // forward rather than walking up to the target.
            MoveString = moveString;
            MoveTriggered = true;
            SkillTriggered = true;
            EnemySprite = target;
            DestinationVector = new Vector2(this.SkillStopX, this.OriginalPosition.Y);
        }

        /// <summary>
        /// Approach phase, run each frame: while a move is pending and the sprite is not returning,
        /// it eases toward destinationVector. On arrival MoveTriggered is cleared so this part runs
        /// once per action. An attack then starts its hit effect together with its animation, and a
        /// skill starts only its animation.
        /// </summary>
        public override void CheckMove()
        {
            // Case in which move has already been called and animation is done
            if (MoveTriggered && !returnTriggered)
            {
                // Case in which sprite has new position but still has not completely moved there
                if (!this.BattleMove(destinationVector, new Vector2(Math.Abs(this.Position.X - destinationVector.X),
                                                            Math.Abs(this.Position.Y - destinationVector.Y))))
                {
                    IsAnimating = true;
                    
                    syncPositions();
                }
                else
                {
                    syncPositions();
                    MoveTriggered = false;

                    // TriggerAnimation and TriggerHit for attack
                    if (this.MoveString.Contains("Attack"))
                    {
                        TriggerHitEffect();
                        TriggerAnimation();
                    }
                    else // TriggerAnimation for skill (the hit effect is triggered once the animation ends)
                    {
                        TriggerAnimation();
                    }
                }
            } 
        }

        /// <summary>
        /// The damage label goes 24 px above the sprite, centred over its frame, so position (300,
        /// 200) with a 64 px frame gives (332, 176).
        /// </summary>
        public override void TriggerHit(Sprite hitter)
        {
            // Calculates position of Damage Label based on animation in relation to SpritePosition

            this.DamagePosition = new Vector2(this.Position.X + this.Animation.First().FrameWidth / 2, this.Position.Y - 24);
            base.TriggerHit(hitter);
        }

    }
}
