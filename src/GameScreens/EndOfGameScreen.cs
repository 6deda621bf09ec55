using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using test.GameComponents;
using test.TileEngine;

namespace test.GameScreens
{
    /// <summary>
    /// Shown by the endgame event once the map has faded to black. It fades in on the closing
    /// words, and Enter, Start or A returns to the title, from where a new game (which resets
    /// the game's state in GamePlayScreen.NewGame) or a load can start again.
    /// </summary>
    public class EndOfGameScreen : GameScreen
    {
        /// <summary>
        /// The endgame event calls FadeMeIn on it just before showing this screen.
        /// </summary>
        public static ScreenFader screenFader;

        private ScreenManager manager;
        private SpriteFont spriteFont;
        private string endText = "THE END";
        private string promptText = "Press Enter to return to the title";

        public EndOfGameScreen(Game game, ScreenManager manager)
            : base(game)
        {
            Content = Game.Content;
            this.manager = manager;
            screenFader = new ScreenFader(game);
        }

        protected override void LoadContent()
        {
            spriteFont = Content.Load<SpriteFont>(@"Fonts\dialogueFont");
            screenFader.LoadContent();
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // Input waits for the fade in to finish.
            if (!screenFader.IsFadeIn && (InputManager.KeyReleased(Keys.Enter)
                || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.Start)
                || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.A)))
            {
                Game1.audioManager.PlaySelectSound();
                manager.ChangeScreens(GameRef.startScreen);
            }

            screenFader.Update();
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Both lines are centred horizontally, the title above the middle and the prompt in
            // the lower quarter.
            Vector2 size = spriteFont.MeasureString(endText);
            Game1.spriteBatch.DrawString(spriteFont, endText,
                new Vector2((int)(Engine.ViewportWidth / 2 - size.X / 2), (int)(Engine.ViewportHeight / 2 - size.Y)), Color.White);
            size = spriteFont.MeasureString(promptText);
            Game1.spriteBatch.DrawString(spriteFont, promptText,
                new Vector2((int)(Engine.ViewportWidth / 2 - size.X / 2), (int)(Engine.ViewportHeight * 0.75)), Color.White);

            screenFader.Draw();
            base.Draw(gameTime);
        }
    }
}
