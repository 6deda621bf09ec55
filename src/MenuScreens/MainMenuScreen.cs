#region File Description
//-----------------------------------------------------------------------------
// MainMenuScreen.cs
// 
// The games main menu for the start screen.
//-----------------------------------------------------------------------------
#endregion

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using test.GameComponents;
using test.GameInformation;
using test.GameScreens;


namespace test.MenuScreens
{
    /// <summary>
    /// This is the class for the main menu.
    /// </summary>
    public class MainMenuScreen : MenuScreen
    {
        #region Fields
        protected MenuComponent menu;           // Self-contained Menu component class.
        protected List<string> menuItems;       // The items in the menu.
        protected SpriteFont spriteFont;        // SpriteFont associated with the menu.

        private Vector2 menuPosition;
        private Game1 gameRef;
        private Texture2D borderTexture;
        private Texture2D windowTexture;
        /// <summary>
        /// Set in the constructor as a panel 200 wide, inset 20 from the top and from the right
        /// edge of GameMenuScreen.width; a width of 1280 gives X = 1060.
        /// </summary>
        private Rectangle selectionWindow;
        #endregion

        #region Intialization
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="Content">The ContentManager used for font lookup.</param>
        public MainMenuScreen(ContentManager Content, Game1 gameRef)
        {
            this.gameRef = gameRef;
            menuPosition = new Vector2(0, 0);
            menuItems = new List<string>();
            spriteFont = Content.Load<SpriteFont>(@"Fonts\dialogueFont");
            menu = new MenuComponent(spriteFont, 5);
            //make the selection window pop up over the map
            selectionWindow = new Rectangle(GameMenuScreen.width - 200 - 20, 20, 200,TileEngine.Engine.ViewportHeight - 40);
            borderTexture = Content.Load<Texture2D>(@"Backgrounds\portrait");
            windowTexture = new Texture2D(gameRef.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            // A 1x1 texture filled with a single opaque color, which can be stretched into a solid
            // rectangle.
            windowTexture.SetData(new Color[] {new Color(8, 75, 91,255) });
        }
        #endregion

        #region Methods
        public override MenuComponent Menu
        {
            get { return menu; }
        }

        public override List<string> MenuItems
        {
            get { return menuItems; }
        }

        /// <summary>
        /// Loads items for the menu.
        /// </summary>
        public override void LoadMenu()
        {
            menu.Highlight = true;

            
            // The order of these nine entries fixes the indices 0 to 8 that UpdateMenu's switch
            // dispatches on.
            menuItems.Clear();
            menuItems.Add("Item");
            menuItems.Add("Magic");
            menuItems.Add("Skill");
            menuItems.Add("Equip");
            menuItems.Add("Status");
            menuItems.Add("Switch Party");
            menuItems.Add("Save Game");
            menuItems.Add("Load Game");
            menuItems.Add("Exit Game");
            // X sits at three quarters of the menu width (1280 gives 960), and Y is a fixed 50.
            menuPosition.X = GameMenuScreen.width - (GameMenuScreen.width / 4);
            menuPosition.Y = 50;
            menu.SetMenuItems(menuItems);
            menu.SetPosition(menuPosition);
        }

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void UpdateMenu()
        {
            //the other menu that need to be updated before
            //since the player could be on a reserve and press B
            //and we need to reset those menus index to 0 owns
            if (GameMenuScreen.menuStatus == GameMenuScreen.MenuType.Main)
            {
                // This runs on every update while Main is the status, before the focus and fade
                // checks.
                GameMenuScreen.characterMenuScreen.Menu.SelectedIndex = 0;
                GameMenuScreen.itemMenuScreen.Menu.SelectedIndex = 0;
                GameMenuScreen.itemMenuScreen.Menu.Update();
            }

            // Input is ignored while the menu lacks focus or the fader is moving in either
            // direction.
            if (menu.HasFocus && !GameMenuScreen.screenFader.IsFadeOut && !GameMenuScreen.screenFader.IsFadeIn)
            {
                if (GameComponents.InputManager.KeyReleased(Keys.Enter) ||
                    GameComponents.InputManager.ButtonReleased(GameScreens.LogicalGamer.GetPlayerIndex(GameScreens.LogicalGamerIndex.One), Buttons.A))
                {
                    // The selection and Main as the previous status are stored before the
                    // dispatch, so they hold for whichever screen is chosen.
                    GameMenuScreen.prevIndex = menu.SelectedIndex;
                    GameMenuScreen.prevStatus = GameMenuScreen.MenuType.Main;
                    Game1.audioManager.PlaySelectSound();
                    switch (menu.SelectedIndex)
                    {
                        case 0:
                            // Item and Switch start a fade-out. Entries 1 to 4 all set the same
                            // Character status with no fade, and only prevIndex, stored above,
                            // tells them apart.
                            GameMenuScreen.menuStatus = GameMenuScreen.MenuType.Item;
                            GameMenuScreen.screenFader.IsFadeOut = true;
                            break;
                        case 1:
                            GameMenuScreen.menuStatus = GameMenuScreen.MenuType.Character;
                            break;
                        case 2:
                            GameMenuScreen.menuStatus = GameMenuScreen.MenuType.Character;
                            break;
                        case 3:
                            GameMenuScreen.menuStatus = GameMenuScreen.MenuType.Character;
                            break;
                        case 4:
                            GameMenuScreen.menuStatus = GameMenuScreen.MenuType.Character;
                            break;
                        //change out members
                        case 5:
                            GameMenuScreen.menuStatus = GameMenuScreen.MenuType.Switch;
                            GameMenuScreen.screenFader.IsFadeOut = true;
                            break;
                            //save
                        case 6:
                            // The XNA Guide reports trial mode, and both save and load are refused
                            // with a buzz while it is on.
                            if (!Guide.IsTrialMode)
                            {
                                // The flags are set on saveLoadScreen before the screen change.
                                // SaveContext picks saving and StartScreenContext false marks
                                // entry from the in-game menu.
                                gameRef.saveLoadScreen.ClearFlag = true;

                                gameRef.saveLoadScreen.SaveContext = true;
                                gameRef.saveLoadScreen.StartScreenContext = false;
                                gameRef.gamePlayScreen.manager.ChangeScreens(gameRef.saveLoadScreen);
                            }
                            else
                            {
                                Game1.audioManager.PlayBuzzSound();
                            }
                            break;
                        //load
                        case 7:
                            if (!Guide.IsTrialMode)
                            {
                                gameRef.saveLoadScreen.ClearFlag = true;
                                // Same as the save path except that SaveContext is false, which
                                // selects loading.
                                gameRef.saveLoadScreen.SaveContext = false;
                                gameRef.saveLoadScreen.StartScreenContext = false;
                                gameRef.gamePlayScreen.manager.ChangeScreens(gameRef.saveLoadScreen);
                            }
                            else
                            {
                                Game1.audioManager.PlayBuzzSound();
                            }
                            break;
                        //exit
                        case 8:
                            // Closes the whole game at once, with no confirmation step.
                            gameRef.Exit();
                            break;
                    }
                }

                //When you press G, Y or B from this menu you go back
                //to the game play screen
                else if (GameComponents.InputManager.KeyReleased(Keys.G) ||
                        GameComponents.InputManager.ButtonReleased(GameScreens.LogicalGamer.GetPlayerIndex(GameScreens.LogicalGamerIndex.One), Buttons.Y) ||
                        GameComponents.InputManager.ButtonReleased(GameScreens.LogicalGamer.GetPlayerIndex(GameScreens.LogicalGamerIndex.One), Buttons.B))
                {
                    // Leaving resets the selection and prevIndex, so the menu reopens on Item.
                    menu.SelectedIndex = 0;
                    GameMenuScreen.prevIndex = 0;
                    GameMenuScreen.manager.ChangeScreens(gameRef.gamePlayScreen);
                }
            }
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void DrawMenu()
        {
            menu.Draw(Game1.spriteBatch, spriteFont.LineSpacing, menu.Highlight);
            // Gold and play time are drawn as two lines at three quarters of the width, with Y =
            // height - width/8; for 1280x720 that is (960, 560).
            Game1.spriteBatch.DrawString(spriteFont, gameRef.gameInfo.Gold.ToString() + " G\n" + formatGameTime(gameRef.gameInfo.GameTime), new Vector2(GameMenuScreen.width - (GameMenuScreen.width / 4), GameMenuScreen.height - (GameMenuScreen.width / 8)), Color.White);
        }
        #endregion

        /// <summary>
        /// Take the total seconds and convert it to a usable form to display played time.
        /// </summary>
        /// <param name="total">total number of seconds from the GameMenuInfo class.</param>
        /// <returns>returns a string as hr:min:sec</returns>
        public static string formatGameTime(double total)
        {
            // Hours may exceed two digits, because "00" only pads. For example, 3725.9 s gives 1,
            // 2 and 5, so "01:02:05", and GameInfo's cap of 362439 s gives "100:40:39".
            int hr = (int)(total / 3600);
            int min = (int)(total % 3600) / 60;
            // The total is truncated to whole seconds before taking the remainders, so fractions
            // never round up.
            int sec = ((int)total % 3600) % 60;

            return String.Format("{0:00}", hr) + ":" + String.Format("{0:00}", min) + ":" + String.Format("{0:00}", sec);
        }
    }

}
