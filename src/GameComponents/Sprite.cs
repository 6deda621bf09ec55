/*
 * Provides the battle behaviour shared by combatant sprites: stats, turn-based moves, hit
 * reactions, damage numbers and death. A move starts with TriggerMove, which only records the move
 * string and the target. Each Update then runs CheckMove, CheckGotHit, CheckDeathAnimation and
 * UpdateHitEffect, so the attacker plays its effect animation, waits, and calls TriggerHit on the
 * target. TriggerHit picks offensive, beneficial or item handling from the move string: the part
 * before '|' is the move kind and the part after it is a dictionary key. Stats are loaded by
 * SpriteName from the party table or the monster table, clamped by BindStats and written back for
 * party members by CommitBattleStats, while four stopwatches time each phase.
 */
namespace test.GameComponents
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    public abstract class Sprite : DrawableGameComponent
    {
        /// <summary>
        /// Pixels a sprite steps forward when attacking or is knocked back when hit; each step is
        /// later undone by the opposite step.
        /// </summary>
        protected const int PUSHBACK = 10;
        /// <summary>
        /// Milliseconds for the hit reaction and for the pause between a finished move effect and
        /// the hit; the death flash lasts four times this.
        /// </summary>
        protected const int HITREACTIONLENGTH = 100;
        /// <summary>
        /// Milliseconds a damage number stays on screen after damageStopWatch starts.
        /// </summary>
        protected const int DAMAGESHOWNLENGTH = 500;
        protected const int ATTACKSPACING = 10;
        protected bool showDamage = false;

        /// <summary>
        /// The stat ceiling is how many times the maximum stat the monster
        /// can go beyond its standard maximum due to buffs and the like.
        /// </summary>
        private const int STATCEILING = 3;

        protected Texture2D texture;
        /// <summary>
        /// Times the knockback and red tint of an offensive hit; while it runs, TriggerHit ignores
        /// new hits and GettingHit is true.
        /// </summary>
        protected Stopwatch stopWatch;
        /// <summary>
        /// Times how long DrawDamage shows NextDamage.
        /// </summary>
        protected Stopwatch damageStopWatch;
        /// <summary>
        /// Started when the move effect animation ends; once HITREACTIONLENGTH has passed,
        /// CheckMove delivers the hit.
        /// </summary>
        protected Stopwatch attackStopWatch;
        /// <summary>
        /// Times the black and white death flash; Alive turns false when it ends.
        /// </summary>
        protected Stopwatch deathStopWatch;
        protected Rectangle sourceRectangle;
        protected Vector2 position;
        protected Vector2 realPosition;
        protected Vector2 originalPosition;
        protected Vector2 velocity;
        /// <summary>
        /// Origin at the middle of the texture, or of the source rectangle with the second
        /// constructor.
        /// </summary>
        protected Vector2 center;
        protected float scale;
        protected float rotation;
        protected SpriteBatch spriteBatch;
        protected bool alive;
        protected int width;
        protected int height;
        protected Color myColor;
        protected Game myGame;

        private string spriteName;

        private Vector2 nextPosition;

        private Vector2 damagePosition;

        private bool moveTriggered;

        /// <summary>
        /// Designates that the sprite has been told to start its movement.
        /// </summary>
        private bool turnTriggered;

        /// <summary>
        /// Designates that the sprite has finished its movement.
        /// </summary>
        private bool turnDone;

        private bool isMonster;

        /// <summary>
        /// Value last returned by CalculateDamage; for basic and monster attacks it is negative and
        /// has already been added to HP.
        /// </summary>
        private int nextDamage;

        private bool nextDamageShow;

        /// <summary>
        /// Animation created by CheckMove over the target; while it is non-null the move is in its
        /// effect phase.
        /// </summary>
        private HitEffect hitEffect;

        /// <summary>
        /// Move text in the form "kind | key"; the kind selects the damage and display rules, and
        /// the key indexes the skill, item or move tables.
        /// </summary>
        private string moveString;

        /// <summary>
        /// The HP for this sprite.
        /// </summary>
        private int hp = 0;

        /// <summary>
        /// The MP (used to use moves) for this sprite.
        /// </summary>
        private int mp = 0;

        /// <summary>
        /// The strength for this sprite.
        /// </summary>
        private int str = 0;

        /// <summary>
        /// The defense for this sprite.
        /// </summary>
        private int def = 0;

        private int matk = 0;

        private int battleSpeed = 0;

        private int stam = 0;

        /// <summary>
        /// Target of the current move, set by TriggerMove and hit by CheckMove.
        /// </summary>
        private Sprite enemySprite;

        /// <summary>
        /// Sprite whose move is being applied to this one; DrawDamage and CalculateDamage read its
        /// MoveString.
        /// </summary>
        private Sprite hitter;

        /// <summary>
        /// Takes the shared SpriteBatch from the game services and sizes the sprite from the whole
        /// texture; every sprite starts alive, outside a turn and flagged as a monster.
        /// </summary>
        public Sprite(Game game, Texture2D texture) : base(game)
        {
            spriteBatch = (SpriteBatch)(this.Game.Services.GetService(
                typeof(SpriteBatch)));

            this.texture = texture;
            width = texture.Width;
            height = texture.Height;
            myColor = Color.White;
            position = Vector2.Zero;
            velocity = Vector2.Zero;
            originalPosition = new Vector2(999,999);
            center = new Vector2(texture.Width / 2,
                texture.Height / 2);
            scale = 1.0f;
            rotation = 0.0f;
            sourceRectangle = new Rectangle(0, 0,
                texture.Width, texture.Height);
            stopWatch = new Stopwatch();
            damageStopWatch = new Stopwatch();
            attackStopWatch = new Stopwatch();
            deathStopWatch = new Stopwatch();
            alive = true;
            myGame = game;
            TurnDone = false;
            TurnTriggered = false;
            IsMonster = true;
        }

        /// <summary>
        /// Same as the first constructor, but only sourceRectangle is drawn, so width, height and
        /// center come from that rectangle instead of the whole texture.
        /// </summary>
        public Sprite(Game game, Texture2D texture, Rectangle sourceRectangle) : this(game, texture)
        {
            this.texture = texture;
            this.sourceRectangle = sourceRectangle;
            position = Vector2.Zero;
            realPosition = Vector2.Zero;
            velocity = Vector2.Zero;
            center = new Vector2(sourceRectangle.Width / 2,
                sourceRectangle.Height / 2);
            width = sourceRectangle.Width;
            height = sourceRectangle.Height;
            scale = 1.0f;
            rotation = 0.0f;
        }

        public virtual string SpriteName
        {
            get { return spriteName; }
            set { spriteName = value; }
        }

        public virtual Texture2D Texture
        {
            get { return texture; }
            set { this.texture = value; }
        }

        public virtual Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public virtual Vector2 RealPosition
        {
            get { return realPosition; }
            set { realPosition = value; }
        }

        public virtual Vector2 OriginalPosition
        {
            get { return originalPosition; }
            set { originalPosition = value; }
        }

        public virtual Vector2 NextPosition
        {
            get { return nextPosition; }
            set { nextPosition = value; }
        }

        public virtual Vector2 Velocity
        {
            get { return velocity; }
        }

        public virtual Vector2 Center
        {
            get { return center; }
        }

        public virtual float Scale
        {
            get { return scale; }
        }

        public virtual float Rotation
        {
            get { return rotation; }
        }

        public int Width
        {
            get { return width; }
        }

        public int Height
        {
            get { return height; }
        }

        public Color Tint
        {
            get { return myColor; }
            set { myColor = value; }
        }

        public Vector2 DamagePosition
        {
            get { return damagePosition; }
            set { damagePosition = value; }
        }

        public bool MoveTriggered
        {
            get { return moveTriggered; }
            set { moveTriggered = value; }
        }

        public bool TurnTriggered
        {
            get { return turnTriggered; }
            set { turnTriggered = value; }
        }

        public bool TurnDone
        {
            get { return turnDone; }
            set { turnDone = value; }
        }

        public bool IsMonster
        {
            get { return isMonster; }
            set { isMonster = value; }
        }

        /// <summary>
        /// True while a hit reaction or the death flash is being timed.
        /// </summary>
        public bool GettingHit
        {
            get
            {
                if (stopWatch.IsRunning || deathStopWatch.IsRunning) return true;
                else return false;
            }
        }

        public int NextDamage
        {
            get { return nextDamage; }
            set { nextDamage = value; }
        }

        public bool NextDamageShow
        {
            get { return nextDamageShow; }
            set { nextDamageShow = value; }
        }

        public bool Alive
        {
            get { return alive; }
            set { alive = value; }
        }

        public HitEffect MoveEffect
        {
            get { return hitEffect; }
            set { hitEffect = value; }
        }

        public String MoveString
        {
            get { return moveString; }
            set { moveString = value; }
        }

        public int HP
        {
            get { return hp; }
            set { hp = value; }
        }

        public int MP
        {
            get { return mp; }
            set { mp = value; }
       }

        public int Str
        {
            get { return str; }
            set { str = value; }
        }

        public int Def
        {
            get { return def; }
            set { def = value; }
        }

        public int MATK
        {
            get { return matk; }
            set { matk = value; }
        }

        public int BattleSpeed
        {
            get { return battleSpeed; }
            set { battleSpeed = value; }
        }

        public int Stam
        {
            get { return stam; }
            set { stam = value; }
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// The order matters: CheckMove may create a new MoveEffect that UpdateHitEffect then
        /// advances in the same frame, and timers started by a hit are finished by CheckGotHit and
        /// CheckDeathAnimation in later frames.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            this.CheckMove();

            this.CheckGotHit();

            this.CheckDeathAnimation();

            this.UpdateHitEffect(gameTime);

            base.Update(gameTime);
        }

        /// <summary>
        /// Advances the move effect until it reports FinishedAnimation; CheckMove then clears it.
        /// </summary>
        public virtual void UpdateHitEffect(GameTime gameTime)
        {
            if (MoveEffect != null)
            {
                if (!MoveEffect.FinishedAnimation)
                {
                    MoveEffect.Update(gameTime);
                }
            } 
        }

        /// <summary>
        /// Only draws the damage number; subclasses draw the sprite itself, and the effect is drawn
        /// through DrawMoveEffect.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            DrawDamage(gameTime);            
        }

        /// <summary>
        /// Draws the move effect only while its animation is still playing.
        /// </summary>
        public virtual void DrawMoveEffect(GameTime gameTime)
        {
            if (MoveEffect != null)
            {
                if (!MoveEffect.FinishedAnimation)
                MoveEffect.Draw(gameTime);
            }
        }

        /// <summary>
        /// Enabled and Visible decide whether the game calls Update and Draw on this component, so
        /// a hidden sprite is neither updated nor drawn.
        /// </summary>
        public virtual void Show()
        {
            Enabled = true;
            Visible = true;
        }

        public virtual void Hide()
        {
            Enabled = false;
            Visible = false;
        }

        public Sprite EnemySprite
        {
            get { return enemySprite; }
            set { enemySprite = value; }
        }

        public Sprite Hitter
        {
            get { return hitter; }
            set { hitter = value; }
        }

        /// <summary>
        /// Copies base stats into the battle fields, from the party table when SpriteName is a
        /// party member and otherwise from the monster table; the name must be a key in one of
        /// them, or the lookup throws.
        /// </summary>
        public virtual void SetBattleStats()
        {
            if (GameInformation.GameInfo.party.ContainsKey(SpriteName))
            {
                HP = GameInformation.GameInfo.party[SpriteName].HP;
                MP = GameInformation.GameInfo.party[SpriteName].MP;
                Str = GameInformation.GameInfo.party[SpriteName].Str;
                Def = GameInformation.GameInfo.party[SpriteName].Def;
                MATK = GameInformation.GameInfo.party[SpriteName].MATK;
                BattleSpeed = GameInformation.GameInfo.party[SpriteName].Speed;
                Stam = GameInformation.GameInfo.party[SpriteName].Stam;
            }
            else
            {
                HP = GameScreens.GamePlayScreen.monsterDict[SpriteName].HP;
                MP = GameScreens.GamePlayScreen.monsterDict[SpriteName].MP;
                Str = GameScreens.GamePlayScreen.monsterDict[SpriteName].Str;
                Def = GameScreens.GamePlayScreen.monsterDict[SpriteName].Def;
                MATK = GameScreens.GamePlayScreen.monsterDict[SpriteName].MATK;
                BattleSpeed = GameScreens.GamePlayScreen.monsterDict[SpriteName].Speed;
                Stam = GameScreens.GamePlayScreen.monsterDict[SpriteName].Stam;
            }
        }

        /// <summary>
        /// Only HP and MP of party members are written back, so monster changes and buffs to the
        /// other stats last only for the battle.
        /// </summary>
        public virtual void CommitBattleStats()
        {
            if (GameInformation.GameInfo.party.ContainsKey(SpriteName))
            {
                GameInformation.GameInfo.party[SpriteName].HP = HP;
                GameInformation.GameInfo.party[SpriteName].MP = MP;
            }
        }

        /// <summary>
        /// HP and MP are kept between 0 and their maximum, and the other stats between 0 and
        /// STATCEILING times the base value, so a base Str of 12 caps battle Str at 36. Clamping
        /// goes through float and is cast back to int.
        /// </summary>
        protected void BindStats()
        {
            if (GameInformation.GameInfo.party.ContainsKey(SpriteName))
            {
                HP = (int)MathHelper.Clamp(
                    HP, 0, GameInformation.GameInfo.party[SpriteName].MaxHP);
                MP = (int)MathHelper.Clamp(
                    MP, 0, GameInformation.GameInfo.party[SpriteName].MaxMP);
                Str = (int)MathHelper.Clamp(
                    Str, 0, (GameInformation.GameInfo.party[SpriteName].Str *
                    STATCEILING));
                Def = (int)MathHelper.Clamp(
                    Def, 0, (GameInformation.GameInfo.party[SpriteName].Def *
                    STATCEILING));
                MATK = (int)MathHelper.Clamp(
                    MATK, 0, (GameInformation.GameInfo.party[SpriteName].MATK *
                    STATCEILING));
                BattleSpeed = (int)MathHelper.Clamp(BattleSpeed, 0,
                    (GameInformation.GameInfo.party[SpriteName].Speed *
                    STATCEILING));
                Stam = (int)MathHelper.Clamp(
                    Stam, 0, (GameInformation.GameInfo.party[SpriteName].Stam *
                    STATCEILING));
            }
            else
            {
                HP = (int)MathHelper.Clamp(HP, 0, GameScreens.GamePlayScreen.monsterDict[SpriteName].MaxHP);
                MP = (int)MathHelper.Clamp(MP, 0, GameScreens.GamePlayScreen.monsterDict[SpriteName].MaxMP);
                Str = (int)MathHelper.Clamp(Str, 0, (GameScreens.GamePlayScreen.monsterDict[SpriteName].Str * STATCEILING));
                Def = (int)MathHelper.Clamp(Def, 0, (GameScreens.GamePlayScreen.monsterDict[SpriteName].Def * STATCEILING));
                MATK = (int)MathHelper.Clamp(MATK, 0, (GameScreens.GamePlayScreen.monsterDict[SpriteName].MATK * STATCEILING));
                BattleSpeed = (int)MathHelper.Clamp(BattleSpeed, 0, (GameScreens.GamePlayScreen.monsterDict[SpriteName].Speed * STATCEILING));
                Stam = (int)MathHelper.Clamp(Stam, 0, (GameScreens.GamePlayScreen.monsterDict[SpriteName].Stam * STATCEILING));
            }
        }

        /// <summary>
        /// While damageStopWatch is under DAMAGESHOWNLENGTH, the number is drawn at DamagePosition;
        /// the first call after that stops and resets the watch.
        /// </summary>
        public virtual void DrawDamage(GameTime gameTime)
        {
            if (damageStopWatch.IsRunning && damageStopWatch.ElapsedMilliseconds < DAMAGESHOWNLENGTH)
            {
                // Attack moves, including MonsterAttack, show the size of the loss in white.
                if (Hitter.MoveString.Split('|')[0].Trim().Contains("Attack"))
                {
                    Game1.spriteBatch.DrawString(GameScreens.BattleScreen.damageFont, Math.Abs(NextDamage).ToString(), DamagePosition, Color.White);
                }
                else if (Hitter.MoveString.Split('|')[0].Trim().Contains("Skill") || Hitter.MoveString.Split('|')[0].Trim().Contains("Magic"))
                {
                    // Offensive skills show the loss in white and other skills show the signed
                    // value in light green; both need NextDamageShow. Item moves draw nothing.
                    if (GameScreens.GamePlayScreen.skillDict[Hitter.MoveString.Split('|')[1].Trim()].Offensive && NextDamageShow)
                    {
                        Game1.spriteBatch.DrawString(GameScreens.BattleScreen.damageFont, Math.Abs(NextDamage).ToString(), DamagePosition, Color.White);
                    }
                    else if (NextDamageShow)
                    {
                        Game1.spriteBatch.DrawString(GameScreens.BattleScreen.damageFont, NextDamage.ToString(), DamagePosition, Color.LightGreen);
                    }
                }
            }
            else if (damageStopWatch.IsRunning && damageStopWatch.ElapsedMilliseconds >= DAMAGESHOWNLENGTH)
            {
                damageStopWatch.Stop();
                damageStopWatch.Reset();
            }
        }

        /// <summary>
        /// Entry point for a move landing on this sprite, called from the attacker's CheckMove.
        /// </summary>
        public virtual void TriggerHit(Sprite hitter)
        {
            Hitter = hitter;


            // A hit that arrives while a hit reaction is still being timed is dropped.
            if (!stopWatch.IsRunning)
            {
                // Contains also matches MonsterAttack, so monster attacks take the offensive path.
                if (Hitter.MoveString.Split('|')[0].Trim().Contains("Attack"))
                {
                    HandleOffensiveHit();
                }
                else if (Hitter.MoveString.Split('|')[0].Trim().Contains("Skill") || Hitter.MoveString.Split('|')[0].Trim().Contains("Magic"))
                {
                    if (GameScreens.GamePlayScreen.skillDict[Hitter.MoveString.Split('|')[1].Trim()].Offensive)
                    {
                        HandleOffensiveHit();
                    }
                    else
                    {
                        HandleBeneficialHit();
                    }
                }

                else
                {
                    // Items act through their own Use on this sprite; then stats are clamped and,
                    // for party members, saved.
                    if (Hitter.MoveString.Split('|')[0].Trim().Contains("Item"))
                    {
                        GameScreens.GamePlayScreen.itemDict[Hitter.MoveString.Split('|')[1].Trim()].Use(this);
                        BindStats();
                        CommitBattleStats();
                    }
                    else
                    {
                        BindStats();
                        CommitBattleStats();
                    }
                }
            }
        }

        /// <summary>
        /// Plays the hit sound, tints the sprite red and knocks it PUSHBACK pixels away: sprites at
        /// or past 85% of the viewport width move right and face down, and all others move left.
        /// CheckGotHit undoes this after HITREACTIONLENGTH.
        /// </summary>
        private void HandleOffensiveHit()
        {
            Game1.audioManager.PlayGotHitSound();

            Tint = Color.Red;

            if (Position.X >= TileEngine.Engine.ViewportWidth * 0.85)
            {
                Position = new Vector2(Position.X + PUSHBACK, Position.Y);
                ((SpriteClasses.AnimatedSprite)this).CurrentAnimation = SpriteClasses.AnimationKey.Down;
            }
            else Position = new Vector2(Position.X - PUSHBACK, Position.Y);

            // Both watches start together, so the hit reaction lasts HITREACTIONLENGTH and the
            // number stays up for DAMAGESHOWNLENGTH.
            stopWatch.Start();

            damageStopWatch.Start();

            NextDamage = CalculateDamage();

            // Runs after the damage so that it sees the updated HP.
            CheckDeath();
        }

        /// <summary>
        /// Beneficial skills show a number but cause no knockback, tint or hit sound.
        /// </summary>
        private void HandleBeneficialHit()
        {
            damageStopWatch.Start();

            NextDamage = CalculateDamage();

            CheckDeath();
        }

        /// <summary>
        /// Reverses the knockback of HandleOffensiveHit, turns a right-side sprite back to facing
        /// left and clears the red tint.
        /// </summary>
        public virtual void CheckGotHit()
        {
            if (stopWatch.IsRunning && stopWatch.ElapsedMilliseconds >= HITREACTIONLENGTH)
            {
                if (Position.X >= TileEngine.Engine.ViewportWidth * 0.85)
                {
                    Position = new Vector2(Position.X - PUSHBACK, Position.Y);
                    ((SpriteClasses.AnimatedSprite)this).CurrentAnimation = SpriteClasses.AnimationKey.Left;
                }
                else Position = new Vector2(Position.X + PUSHBACK, Position.Y);
                Tint = Color.White;
                stopWatch.Stop();
                stopWatch.Reset();
            }
        }

        /// <summary>
        /// Applies the move's effect on HP and returns the value that DrawDamage shows. Both
        /// sprites are clamped and saved afterwards, since a skill's Use receives both of them.
        /// </summary>
        public virtual int CalculateDamage()
        {
            int damage = 0;

            String[] tokens = Hitter.MoveString.Split('|');
            string moveName = tokens[0].Trim();

            // Skills and magic compute their own result through the skill's Use; this method does
            // not add that result to HP.
            if (moveName.Contains("Magic") ||
                moveName.Contains("Skill"))
            {
                damage = GameScreens.GamePlayScreen.skillDict[Hitter.MoveString.Split('|')[1].Trim()].Use(Hitter, this);
            }
            else if (moveName.Contains("MonsterAttack"))
            {
                // MonsterAttack is checked before Attack because Attack is a substring of it. The
                // multiplier is 0.03 times (101 minus the move's AttackDataDict value), clamped to
                // 1 through 100 and rounded up, so a value of 51 gives 0.03 × 50 = 1.5, which
                // becomes 2.
                double percentage = 0.03;
                int maxSpeed = 101;
                string moveString = Hitter.MoveString.Split('|')[1].Trim();

                percentage *= MathHelper.Clamp(
                    maxSpeed - GameScreens.GamePlayScreen.monsterDict[Hitter.SpriteName].AttackDataDict[moveString],
                        1, 100);

                percentage = Math.Ceiling(percentage);

                // Damage is Str × multiplier − Def, at least 10% of Str, then negated: Str 20,
                // multiplier 2 and Def 15 give −25, while with Def 50 the floor makes it −2.
                damage = -1 * (int)MathHelper.Clamp((Hitter.Str * (float)percentage) - Def,
                    (float)(Hitter.Str * 0.1), Int32.MaxValue);

                HP += damage;
            }
            else if (moveName.Contains("Attack"))
            {
                // A basic attack takes Str − Def, never below 0, so Str 10 against Def 14 does no
                // damage.
                damage = -1 * (int)MathHelper.Clamp((Hitter.Str - Def), 0, Int32.MaxValue);

                HP += damage;
            }

            Hitter.BindStats();
            Hitter.CommitBattleStats();

            BindStats();
            CommitBattleStats();

            return damage;
        }

        /// <summary>
        /// Only records the move; CheckMove performs it over later updates and sets TurnDone when
        /// the hit is delivered.
        /// </summary>
        public virtual void TriggerMove(Sprite target, string moveString)
        {
            MoveString = moveString;
            MoveTriggered = true;
            EnemySprite = target;
        }

        public virtual void TriggerSkill(Sprite target, string moveString)
        {
            this.TriggerMove(target, moveString);
        }

        /// <summary>
        /// Runs a triggered move in two phases. First the sprite steps PUSHBACK pixels toward the
        /// centre, plays the move's sound and builds a HitEffect over the target from the move and
        /// animation tables, and attackStopWatch starts when that effect finishes. After
        /// HITREACTIONLENGTH the sprite steps back, the target's TriggerHit runs and the turn is
        /// marked done.
        /// </summary>
        public virtual void CheckMove()
        {
            if (MoveTriggered)
            {
                if (!attackStopWatch.IsRunning)
                {
                    if (MoveEffect == null)
                    {
                        if (Position.X >= TileEngine.Engine.ViewportWidth * 0.85)
                            Position = new Vector2(Position.X - PUSHBACK, Position.Y);
                        else
                            Position = new Vector2(Position.X + PUSHBACK, Position.Y);


                        // The second part of MoveString is the key into moveDictionary; Item3
                        // names the sound, and Item2 names the animation entry, which gives the
                        // texture name under BattleEffects and the frame count.
                        Game1.audioManager.PlaySpecifiedSound(GameScreens.BattleScreen.moveDictionary[MoveString.Split('|')[1].Trim()].Item3);

                        Tuple<string, int> animationToUse =
                            GameScreens.BattleScreen.animationDictionary[
                            GameScreens.BattleScreen.moveDictionary[MoveString.Split('|')[1].Trim()].Item2];

                        Texture2D animationImage =
                            Game.Content.Load<Texture2D>("BattleEffects\\" + animationToUse.Item1);

                        // Frames sit side by side, so the frame width is the image width divided
                        // by the frame count.
                        MoveEffect =
                            new HitEffect(myGame, animationImage,
                                animationToUse.Item2, animationImage.Width / animationToUse.Item2, animationImage.Height);

                        Vector2 animationPosition = Vector2.Zero;

                        // The offsets centre the effect on the target: a 64-wide effect over a
                        // 96-wide target at X 300 lands at 300 + 48 − 16 = 332, and a 128-wide one
                        // lands at 300 − 64 + 51.2 = 287.2.
                        if (MoveEffect.Width < EnemySprite.Width)
                        {
                            animationPosition.X =
                                EnemySprite.Position.X + (EnemySprite.Width / 2) - (MoveEffect.Width / 4);
                        }
                        else if (MoveEffect.Width > EnemySprite.Width)
                        {
                            animationPosition.X =
                                EnemySprite.Position.X - (MoveEffect.Width / 2) + (float)(MoveEffect.Width * 0.4);
                        }
                        else animationPosition.X = EnemySprite.Position.X;

                        // Vertical placement follows the same pattern, using 0.25 instead of 0.4
                        // for effects taller than the target.
                        if (MoveEffect.Height < EnemySprite.Height)
                        {
                            animationPosition.Y =
                                EnemySprite.Position.Y + (EnemySprite.Height / 2) - (MoveEffect.Height / 4);
                        }
                        else if (MoveEffect.Height > EnemySprite.Height)
                        {
                            animationPosition.Y =
                                EnemySprite.Position.Y - (MoveEffect.Height / 2) + (float)(MoveEffect.Height * 0.25);
                        }
                        else animationPosition.Y = EnemySprite.Position.Y;

                        MoveEffect.Position = animationPosition;
                    }

                    // Checked each frame while the watch is idle; clearing MoveEffect lets the
                    // next move build a new one.
                    if (MoveEffect.FinishedAnimation)
                    {
                        attackStopWatch.Start();
                        MoveEffect = null;
                    }
                }

                if (attackStopWatch.IsRunning && attackStopWatch.ElapsedMilliseconds >= HITREACTIONLENGTH)
                {
                    if (Position.X >= TileEngine.Engine.ViewportWidth * 0.85)
                        Position = new Vector2(Position.X + PUSHBACK, Position.Y);
                    else
                        Position = new Vector2(Position.X - PUSHBACK, Position.Y);
                    // The target's handler reads this sprite as Hitter, so MoveString must still
                    // hold this move at this point.
                    EnemySprite.TriggerHit(this);
                    MoveTriggered = false;
                    attackStopWatch.Stop();
                    attackStopWatch.Reset();

                    TurnDone = true;
                }
            }
        }

        /// <summary>
        /// Size of the whole texture, not of the source rectangle.
        /// </summary>
        public virtual Vector2 ReturnTextureSize()
        {
            return new Vector2(texture.Width, texture.Height);
        }

        /// <summary>
        /// Starts the death flash once HP reaches 0, and Alive stays true until CheckDeathAnimation
        /// ends it. The death sound plays only for names in the monster table.
        /// </summary>
        public virtual void CheckDeath()
        {
            if (HP <= 0 && Alive)
            {
                if (GameScreens.GamePlayScreen.monsterDict.ContainsKey(SpriteName))
                {
                    Game1.audioManager.PlayMonsterDie();
                }
                deathStopWatch.Start();
            }
        }

        /// <summary>
        /// While the death watch is under four hit-reaction lengths, the tint switches between
        /// black and white by elapsed time; after that the watch stops and the sprite is marked
        /// dead.
        /// </summary>
        public virtual void CheckDeathAnimation()
        {
            if (deathStopWatch.IsRunning && deathStopWatch.ElapsedMilliseconds < HITREACTIONLENGTH * 4)
            {
                if ((deathStopWatch.ElapsedMilliseconds % (HITREACTIONLENGTH) * 4) < HITREACTIONLENGTH) Tint = Color.Black;
                else Tint = Color.White;
            }
            else if (deathStopWatch.IsRunning &&
                deathStopWatch.ElapsedMilliseconds >= HITREACTIONLENGTH)
            {
                deathStopWatch.Stop();
                Alive = false;
            }
        } 
    }
}
