using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace test.GameComponents
{
    /// <summary>
    /// Keyboard and game pad states of this frame and the last one. Game1 refreshes them once a
    /// frame before the screens update, so every screen sees the same presses.
    /// </summary>
    public static class InputManager
    {
        private static KeyboardState keyboardState;
        private static KeyboardState lastKeyboardState;
        private static GamePadState[] gamePadStates = new GamePadState[4];
        private static GamePadState[] lastGamePadStates = new GamePadState[4];

        public static void Update()
        {
            lastKeyboardState = keyboardState;
            keyboardState = Keyboard.GetState();
            for (int i = 0; i < gamePadStates.Length; i++)
            {
                lastGamePadStates[i] = gamePadStates[i];
                gamePadStates[i] = GamePad.GetState((PlayerIndex)i);
            }
        }

        public static bool KeyDown(Keys key)
        {
            return keyboardState.IsKeyDown(key);
        }

        /// <summary>
        /// True on the frame the key goes up: down last frame, up now.
        /// </summary>
        public static bool KeyReleased(Keys key)
        {
            return keyboardState.IsKeyUp(key) && lastKeyboardState.IsKeyDown(key);
        }

        public static bool ButtonDown(PlayerIndex index, Buttons button)
        {
            return gamePadStates[(int)index].IsButtonDown(button);
        }

        /// <summary>
        /// True on the frame the button goes up: down last frame, up now.
        /// </summary>
        public static bool ButtonReleased(PlayerIndex index, Buttons button)
        {
            return gamePadStates[(int)index].IsButtonUp(button) && lastGamePadStates[(int)index].IsButtonDown(button);
        }
    }
}
