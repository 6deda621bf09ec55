using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace test.Tests
{
    /// <summary>
    /// Runs the real Game1 (under Xvfb) and plays a script inside its loop: each step of the
    /// script is a number of frames to wait; key presses reach the game as SDL events, as a
    /// player's would. A process holds one game only, so each test runs again in a process of its
    /// own (this assembly's Main), where the game and the test's checks run.
    /// </summary>
    public class GameDriver : GameComponent
    {
        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_PushEvent(byte[] sdlEvent);

        static readonly Dictionary<Keys, int> scancodes = new Dictionary<Keys, int>
        {
            { Keys.Enter, 40 }, { Keys.Space, 44 }, { Keys.Back, 42 }, { Keys.Right, 79 }, { Keys.Left, 80 },
            { Keys.Down, 81 }, { Keys.Up, 82 }
        };

        readonly IEnumerator<int> script;
        int wait;
        bool finished;

        public readonly Game1 Game1;

        GameDriver(Game1 game, Func<GameDriver, IEnumerable<int>> script) : base(game)
        {
            Game1 = game;
            this.script = script(this).GetEnumerator();
            UpdateOrder = int.MinValue;
        }

        /// <summary>
        /// Starts a new game window, runs the script in its loop and closes the window when the
        /// script ends. The test fails if the window closed before the script's end, or, for a
        /// script that closes the window itself (closesTheWindow), if the script reached its end.
        /// </summary>
        public static void Run(Func<GameDriver, IEnumerable<int>> script, bool closesTheWindow = false)
        {
            if (!inChild)
            {
                MethodBase test = new StackFrame(1).GetMethod();
                RunChild(test.DeclaringType.FullName + " " + test.Name);
                return;
            }
            using (Game1 game = new Game1())
            {
                // One update a frame, so a key's down and up events are pumped in different frames.
                game.IsFixedTimeStep = false;
                GameDriver driver = new GameDriver(game, script);
                game.Components.Add(driver);
                game.Run();
                if (closesTheWindow)
                    Assert.False(driver.finished, "the script reached its end: the window did not close");
                else
                    Assert.True(driver.finished, "the window closed before the script's end");
            }
        }

        static bool inChild;

        /// <summary>
        /// A test that runs longer than this has hung: its game is killed and the test fails.
        /// </summary>
        const int TimeLimit = 120000;

        static void RunChild(string test)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", Assembly.GetExecutingAssembly().Location + " " + test)
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.Environment["TEST_SAVE_DIR"] = Directory.CreateTempSubdirectory("saves").FullName;
            using (Process child = Process.Start(start))
            {
                var output = child.StandardOutput.ReadToEndAsync();
                var error = child.StandardError.ReadToEndAsync();
                if (!child.WaitForExit(TimeLimit))
                {
                    child.Kill(true);
                    Assert.Fail(test + " hung: its game was killed after " + TimeLimit / 1000 + " s");
                }
                Assert.True(child.ExitCode == 0, output.Result + error.Result);
            }
        }

        /// <summary>
        /// The child process: runs one test method, whose GameDriver.Run now plays the game here.
        /// </summary>
        public static int Main(string[] args)
        {
            inChild = true;
            Type type = Type.GetType(args[0]);
            try
            {
                type.GetMethod(args[1]).Invoke(Activator.CreateInstance(type), null);
                return 0;
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
                return 1;
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (wait > 0)
            {
                wait--;
                return;
            }
            if (script.MoveNext())
                wait = script.Current;
            else
            {
                finished = true;
                Game.Exit();
            }
        }

        /// <summary>
        /// Sends one key down or up event. Letters and digits use their SDL key codes.
        /// </summary>
        public void Send(Keys key, bool down)
        {
            int sym, scancode;
            if (key >= Keys.A && key <= Keys.Z)
            {
                sym = 'a' + (key - Keys.A);
                scancode = 4 + (key - Keys.A);
            }
            else if (key >= Keys.D1 && key <= Keys.D9)
            {
                sym = '1' + (key - Keys.D1);
                scancode = 30 + (key - Keys.D1);
            }
            else
            {
                scancode = scancodes[key];
                sym = key == Keys.Enter ? 13 : key == Keys.Space ? 32 : key == Keys.Back ? 8 : (scancode | (1 << 30));
            }
            byte[] e = new byte[56];
            BitConverter.GetBytes(down ? 0x300 : 0x301).CopyTo(e, 0);
            e[12] = (byte)(down ? 1 : 0);
            BitConverter.GetBytes(scancode).CopyTo(e, 16);
            BitConverter.GetBytes(sym).CopyTo(e, 20);
            SDL_PushEvent(e);
        }

        /// <summary>
        /// Holds a key down for a number of frames (walking), then lets it go.
        /// </summary>
        public IEnumerable<int> Hold(Keys key, int frames)
        {
            Send(key, true);
            yield return frames;
            Send(key, false);
            yield return 2;
        }

        /// <summary>
        /// Presses each key once, in order.
        /// </summary>
        public IEnumerable<int> Press(params Keys[] keys)
        {
            foreach (Keys key in keys)
                foreach (int w in Press(key))
                    yield return w;
        }

        /// <summary>
        /// A private field of one of the game's objects, for checks the screen does not show.
        /// </summary>
        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// Until, then two frames more for the screen that just opened to settle.
        /// </summary>
        public IEnumerable<int> Wait(Func<bool> condition)
        {
            foreach (int w in Until(condition))
                yield return w;
            yield return 2;
        }

        /// <summary>
        /// Waits until the condition holds; fails the test after maxFrames.
        /// </summary>
        public IEnumerable<int> Until(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; !condition(); i++)
            {
                Assert.True(i < maxFrames, "waited too long");
                yield return 0;
            }
        }

        /// <summary>
        /// From the title picture: Start, New Game, a one-letter name ("A") and END, then waits
        /// until the first map shows.
        /// </summary>
        public IEnumerable<int> StartNewGame()
        {
            yield return 5;
            foreach (int w in Press(Keys.Space, Keys.Enter, Keys.Enter, Keys.Down, Keys.Down, Keys.Down))
                yield return w;
            foreach (int w in Press(Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Enter))
                yield return w;
            foreach (int w in Until(() => Game1.gamePlayScreen.Enabled))
                yield return w;
            yield return 30;
        }

        /// <summary>
        /// Key down, a few frames, key up: what a script yields to press a key once.
        /// </summary>
        public IEnumerable<int> Press(Keys key, int framesAfter = 4)
        {
            Send(key, true);
            yield return 3;
            Send(key, false);
            yield return framesAfter;
        }
    }
}
