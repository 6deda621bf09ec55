// Stand-in for the Xbox 360 controller the start screen waits for: one virtual SDL game controller
// whose Start button is held down while the keyboard's Space bar is down.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace test
{
    /// <summary>
    /// Attaches a virtual game controller to SDL; MonoGame reports it as PlayerIndex.One after the
    /// next event pump.
    /// </summary>
    public class VirtualController : GameComponent
    {
        private const string sdlLibrary = "libSDL2-2.0.so.0";
        private const int gameControllerType = 1;
        private const int startButton = 6;

        private IntPtr joystick;

        [DllImport(sdlLibrary)]
        private static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);

        [DllImport(sdlLibrary)]
        private static extern IntPtr SDL_JoystickOpen(int deviceIndex);

        [DllImport(sdlLibrary)]
        private static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        public VirtualController(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            joystick = SDL_JoystickOpen(SDL_JoystickAttachVirtual(gameControllerType, 6, 15, 0));
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            SDL_JoystickSetVirtualButton(joystick, startButton, (byte)(Keyboard.GetState().IsKeyDown(Keys.Space) ? 1 : 0));
            base.Update(gameTime);
        }
    }
}
