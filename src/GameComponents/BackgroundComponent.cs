/*
 * Draws one texture as a screen background, either centred at its own size or stretched over the
 * whole viewport. The target rectangle is worked out once in the constructor from the viewport
 * size at that moment, and Draw paints it only while Visible is true.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using test.TileEngine;
using System.Xml.Serialization;

namespace test.GameComponents
{
    public class BackgroundComponent
    {
        private Rectangle screenRectangle;
        private Rectangle destination;
        private Texture2D image;
        private DrawMode drawMode;

        private bool visible;
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public BackgroundComponent(Game game, Texture2D image,
                                        DrawMode drawMode)
        {
            Visible = true;
            this.image = image;
            this.drawMode = drawMode;
            screenRectangle = new Rectangle(0, 0, Engine.ViewportWidth, Engine.ViewportHeight);

            // Center example: an 800x480 viewport and a 400x200 image give (200, 140, 400, 200).
            // An image wider than the screen gets a negative X and is clipped on both sides. A
            // mode not matched here leaves destination as the default empty rectangle.
            switch (drawMode)
            {
                case DrawMode.Center:
                    destination = new Rectangle(
                        (screenRectangle.Width - image.Width) / 2,
                        (screenRectangle.Height - image.Height) / 2,
                        image.Width, image.Height);
                    break;
                case DrawMode.Fill:
                    destination = new Rectangle(screenRectangle.X,
                        screenRectangle.Y, screenRectangle.Width,
                        screenRectangle.Height);
                    break;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if(Visible)
                spriteBatch.Draw(image, destination, Color.White);
        }
    }
}
