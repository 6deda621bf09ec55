namespace test.GameComponents
{
    /// <summary>
    /// Keeps exactly one screen enabled and visible. A change asked for during a frame takes
    /// effect at the start of the next one, so the press that opened a screen is not seen by it.
    /// </summary>
    public class ScreenManager
    {
        private GameScreen activeScreen;
        private GameScreen nextScreen;

        public void ChangeScreens(GameScreen screen)
        {
            nextScreen = screen;
        }

        /// <summary>
        /// Called by Game1 once a frame, before the screens update.
        /// </summary>
        public void Update()
        {
            if (nextScreen == null)
                return;

            if (activeScreen != null)
            {
                activeScreen.Enabled = false;
                activeScreen.Visible = false;
            }
            activeScreen = nextScreen;
            nextScreen = null;
            activeScreen.Enabled = true;
            activeScreen.Visible = true;
        }
    }
}
