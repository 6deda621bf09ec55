using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace test.GameComponents
{
    /// <summary>
    /// Base of every full screen. Screens start disabled and hidden; the ScreenManager turns on
    /// the one it shows.
    /// </summary>
    public abstract class GameScreen : DrawableGameComponent
    {
        public ContentManager Content { get; set; }

        protected Game1 GameRef
        {
            get { return (Game1)Game; }
        }

        public GameScreen(Game game)
            : base(game)
        {
            Enabled = false;
            Visible = false;
        }
    }
}
