/*
 * Plays a sprite-sheet animation as a drawable game component: the constructor builds an Animation
 * from the frame count and frame size, Update advances it, and Draw copies the current frame's
 * rectangle from the texture to Position with the tint. Drawing goes through the shared Game1
 * sprite batch, so Draw must run between that batch's Begin and End calls made elsewhere.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using test.SpriteClasses;
using test.GameScreens;
using test.GameComponents;
using test.GameInformation;
using test.MenuScreens;

namespace test.GameComponents
{
    public class HitEffect : DrawableGameComponent
    {
        protected Texture2D texture;
        protected Vector2 position;
        protected SpriteBatch spriteBatch;
        protected int width;
        protected int height;
        protected Color myColor;
        protected bool finishedAnimation;
        string spriteName;
        Animation effect;

        public HitEffect(Game game, Texture2D texture, int frameCount, int width, int height)
            : base(game)
        {
            // The batch is shared, not owned; this component never begins, ends or disposes it.
            spriteBatch = Game1.spriteBatch;
            this.texture = texture;
            this.width = width;
            this.height = height;
            myColor = Color.White;
            position = Vector2.Zero;
            this.Effect = new Animation(frameCount, width, height, 0, 0);
            this.Effect.CurrentFrame = 0;
            finishedAnimation = false;
        }

        public string SpriteName
        {
            get { return spriteName; }
            set { spriteName = value; }
        }

        public Texture2D Texture
        {
            get { return texture; }
            set { texture = value; }
        }

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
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
        public Animation Effect
        {
            get { return effect; }
            set { effect = value; }
        }

        public bool FinishedAnimation
        {
            get
            {
                // Recomputed on each read, so a value stored through the setter lasts only until
                // the next get; it is true only while the last frame shows, e.g. with 6 frames
                // only at frame 5.
                if (Effect.CurrentFrame == Effect.FrameCount - 1) finishedAnimation = true;
                else finishedAnimation = false;
                return finishedAnimation;
            }
            set
            {
                finishedAnimation = value;
            }
        }

        public override void Initialize()
        {
           base.Initialize();
        }

        
        public override void Update(GameTime gameTime)
        {
            // Frame timing is left to Animation; this component keeps no timer of its own.
            Effect.Update(gameTime);

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Draw(texture, Position, Effect.CurrentFrameRect, Tint);

            base.Draw(gameTime);
        }
    }
}
