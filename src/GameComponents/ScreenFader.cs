using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using test.TileEngine;

namespace test.GameComponents
{
    /// <summary>
    /// A black overlay over the viewport whose alpha is TransitionValue (0 clear, 255 black).
    /// Its owner calls Update once a frame and Draw last, over everything it drew.
    /// </summary>
    public class ScreenFader
    {
        public const int DEFAULT_SPEED = 15;
        public const int SLOW_SPEED = 3;
        public const int RANDOM_ENCOUNTER_SPEED = 5;

        private Game game;
        private Texture2D texture;

        /// <summary>
        /// Added to or taken from TransitionValue each frame.
        /// </summary>
        public int TransitionSpeed { get; set; }

        public int TransitionValue { get; set; }

        /// <summary>
        /// Fades to black, then back in: at black it turns false and IsFadeIn takes over.
        /// </summary>
        public bool IsFadeOut { get; set; }

        public bool IsFadeIn { get; private set; }

        /// <summary>
        /// True for the one frame after a fade out reached black; the map is switched then.
        /// </summary>
        public bool SwitchOK { get; private set; }

        /// <summary>
        /// The random-encounter fade to black; it turns false at black, and the screen stays
        /// black while Wait holds, else fades back in.
        /// </summary>
        public bool IsFadeSpecial { get; set; }

        public bool Wait { get; set; }

        /// <summary>
        /// Fades to black and stays there: it turns false at black, and TransitionValue stays
        /// 255 until a caller resets it.
        /// </summary>
        public bool IsFadeScreen { get; set; }

        /// <summary>
        /// Marks a fade to black that ends in a change of screen (a lost battle); the caller
        /// clears it after switching.
        /// </summary>
        public bool SwitchScreenHelper { get; set; }

        public ScreenFader(Game game)
        {
            this.game = game;
        }

        public void LoadContent()
        {
            texture = new Texture2D(game.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            texture.SetData(new[] { Color.Black });
            TransitionSpeed = DEFAULT_SPEED;
        }

        /// <summary>
        /// Starts from black and fades in.
        /// </summary>
        public void FadeMeIn()
        {
            TransitionValue = 255;
            IsFadeOut = false;
            IsFadeScreen = false;
            IsFadeIn = true;
        }

        public void Update()
        {
            SwitchOK = false;

            if (IsFadeOut || IsFadeSpecial || IsFadeScreen)
            {
                TransitionValue = Math.Min(TransitionValue + TransitionSpeed, 255);
                if (TransitionValue == 255)
                {
                    SwitchOK = IsFadeOut;
                    IsFadeIn = IsFadeOut || (IsFadeSpecial && !Wait);
                    IsFadeOut = false;
                    IsFadeSpecial = false;
                    IsFadeScreen = false;
                }
            }
            else if (IsFadeIn)
            {
                TransitionValue = Math.Max(TransitionValue - TransitionSpeed, 0);
                if (TransitionValue == 0)
                    IsFadeIn = false;
            }
        }

        public void Draw()
        {
            if (TransitionValue > 0)
                Game1.spriteBatch.Draw(texture, new Rectangle(0, 0, Engine.ViewportWidth, Engine.ViewportHeight),
                    Color.White * (TransitionValue / 255f));
        }
    }
}
