/*
 * Shows the end-of-battle messages one at a time and, once they are used up, leaves the battle by
 * a path that depends on whether it was lost. Each confirm press, ignored while the battle screen
 * is fading, removes the current message; when none remain, HandleBattleEnd runs. A win switches
 * straight back to the gameplay screen and restarts its music. A loss starts a fade and stops the
 * audio, and CheckBattleLostTerminate later moves to the start screen once the fade flag clears. A
 * 200 ms stopwatch spaces out presses and hides the message box meanwhile.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.Diagnostics;
using test.GameComponents;
using test.GameScreens;
using test.TileEngine;

namespace test.MenuScreens
{
    public class BattleEndMenuScreen : MenuScreen
    {
        #region Field Region

        protected MenuComponent menu;

        protected List<string> menuItems;

        protected SpriteFont spriteFont;

        private Texture2D borderTexture;

        private Texture2D windowTexture;

        private Rectangle selectionWindow;

        private Vector2 menuPosition;

        private Game1 gameRef;

        private Stopwatch backStopWatch;

        private bool battleLost;

        /// <summary>
        /// Messages are shown from the front of the queue; the queue is public so that others can
        /// fill it before focus arrives.
        /// </summary>
        public Queue<string> endMessages;

        private bool updateRan;

        #endregion Field Region

        #region Constructor Region

        public BattleEndMenuScreen(ContentManager Content, Game1 gameRef)
        {
            this.gameRef = gameRef;
            menuPosition = new Vector2(0, 0);
            menuItems = new List<string>();
            spriteFont = Content.Load<SpriteFont>(@"Fonts\dialogueFont");
            menu = new MenuComponent(spriteFont, 7);
            // The window is 70% of the viewport width and one twentieth of it tall, with its top
            // at 10% of the viewport height; the next line centers it horizontally.
            selectionWindow = new Rectangle(0, (int)(Engine.ViewportHeight * .1), (int)(Engine.ViewportWidth * .7), Engine.ViewportWidth / 20);
            selectionWindow.X = Engine.ViewportWidth / 2 - selectionWindow.Width / 2;

            borderTexture = Content.Load<Texture2D>(@"Backgrounds\portrait");

            windowTexture = new Texture2D(gameRef.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            windowTexture.SetData( new[] { new Color(0, 0, 0, 125) });

            backStopWatch = new Stopwatch();
            UpdateRan = false;
            endMessages = new Queue<string>();
        }

        #endregion Constructor Region

        #region Properties

        public bool BattleLost
        {
            get { return battleLost; }
            set { battleLost = value; }
        }

        public override MenuComponent Menu
        {
            get { return menu; }
        }

        public override List<string> MenuItems
        {
            get { return menuItems; }
        }

        public Stopwatch StopWatch
        {
            get { return backStopWatch; }
        }

        bool UpdateRan
        {
            get { return updateRan; }
            set { updateRan = value; }
        }
        #endregion Properties

        #region Method Region

        /// <summary>
        /// The menu starts without focus, so UpdateMenu ignores input until Menu.HasFocus is set to
        /// true.
        /// </summary>
        public override void LoadMenu()
        {
            menu.HasFocus = false;
        }

        public override void UpdateMenu()
        {
            // This runs before the focus check, so a finished loss can leave the screen even when
            // the menu has no focus.
            CheckBattleLostTerminate();
            if ( !backStopWatch.IsRunning && menu.HasFocus)
            {
                updateRan = true;
                if ( (InputManager.KeyReleased(Keys.Enter) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.A)) 
                    && !BattleScreen.screenFader.IsFadeScreen)
                {
                    if (!backStopWatch.IsRunning ){
                        Game1.audioManager.PlaySelectSound();
                        backStopWatch.Start();
                        // A press that removes the last message ends the battle at once, and a
                        // press with an already empty queue does the same. With two messages, the
                        // first press shows the second and the second press ends the battle.
                        if (endMessages.Count != 0)
                        {
                            endMessages.Dequeue();

                            if(endMessages.Count == 0){
                                HandleBattleEnd();
                            }
                        }
                        else
                            HandleBattleEnd();
                    }
                }
                else if ( InputManager.KeyReleased(Keys.Back) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.B) )
                {
                }
            }
            else
                updateRan = false;
            if (backStopWatch.ElapsedMilliseconds > 200)
            {
                backStopWatch.Stop();
                backStopWatch.Reset();
            }
            
        }

        private void HandleBattleEnd()
        {
            // On a loss, only the fade is started here; the switch to the start screen waits for
            // CheckBattleLostTerminate.
            if (BattleLost)
            {
                BattleScreen.screenFader.IsFadeScreen = true;
                BattleScreen.screenFader.SwitchScreenHelper = true;
                Game1.audioManager.StopBattle();
                Game1.audioManager.Stop();
                
                gameRef.gamePlayScreen.ClearEventQueue();
            }
            else
            {
                Game1.audioManager.StopBattleWon();
                Game1.audioManager.Resume();
                BattleScreen.manager.ChangeScreens(gameRef.gamePlayScreen);
                GamePlayScreen.screenFader.FadeMeIn();
            }
        }

        /// <summary>
        /// Acts once every message is gone and the fader reports it is no longer fading. It clears
        /// BattleLost first so that it fires only once, then resets the fader's helper flag and
        /// transition value for later use.
        /// </summary>
        private void CheckBattleLostTerminate()
        {
            if( battleLost && endMessages.Count == 0 && !BattleScreen.screenFader.IsFadeScreen )
            {
                BattleLost = false;
                BattleScreen.manager.ChangeScreens(gameRef.startScreen);
                BattleScreen.screenFader.SwitchScreenHelper = false;
                BattleScreen.screenFader.TransitionValue = 0;
            }
        }

        public override void DrawMenu()
        {
            // The box is hidden during the debounce and once the queue is empty, so it never peeks
            // an empty queue.
            if (!backStopWatch.IsRunning && UpdateRan && endMessages.Count != 0)
            {
                Game1.spriteBatch.Draw(windowTexture, selectionWindow, Color.White);
                string message = endMessages.Peek();
                // Centers the text in the window using its measured size, and casts the
                // coordinates to int to keep glyphs on whole pixels.
                Game1.spriteBatch.DrawString(spriteFont, message ,
                    new Vector2((int)(selectionWindow.X + selectionWindow.Width / 2 - spriteFont.MeasureString(message).X / 2),
                        (int)(selectionWindow.Y + selectionWindow.Height / 2 - spriteFont.MeasureString(message).Y / 2)), Color.White);
            }

        }

        #endregion Method Region
    }
}
