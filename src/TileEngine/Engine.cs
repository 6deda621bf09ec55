using Microsoft.Xna.Framework;

namespace test.TileEngine
{
    /// <summary>
    /// Holds the tile size and the viewport size read by the tile map, the camera and the
    /// screens. The figures are static, so constructing an Engine sets them for everyone.
    /// </summary>
    public class Engine
    {
        static int tileWidth;
        static int tileHeight;
        static int viewportWidth;
        static int viewportHeight;

        public static int TileWidth
        {
            get { return tileWidth; }
        }

        public static int TileHeight
        {
            get { return tileHeight; }
        }

        public static int ViewportWidth
        {
            get { return viewportWidth; }
        }

        public static int ViewportHeight
        {
            get { return viewportHeight; }
        }

        /// <summary>
        /// The viewport is taken from the back buffer size the game asks for, so it is known
        /// before the graphics device exists (the screens are built in Game1's constructor).
        /// </summary>
        public Engine(int tileWidth, int tileHeight, Game game)
        {
            Engine.tileWidth = tileWidth;
            Engine.tileHeight = tileHeight;
            GraphicsDeviceManager graphics = (GraphicsDeviceManager)game.Services.GetService(typeof(IGraphicsDeviceManager));
            viewportWidth = graphics.PreferredBackBufferWidth;
            viewportHeight = graphics.PreferredBackBufferHeight;
        }
    }
}
