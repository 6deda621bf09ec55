#region File Description
//-----------------------------------------------------------------------------
// SwitchMenuScreen.cs
// 
// Menu component for the games switch party menu.
//-----------------------------------------------------------------------------
#endregion

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using test.GameInformation;
using test.GameComponents;
using test.GameScreens;

namespace test.MenuScreens
{
    /// <summary>
    /// The menu for switching party members.
    /// </summary>
    public class SwitchMenuScreen : MenuScreen
    {
        protected MenuComponent menu;           // Self-contained Menu component class.
        protected List<string> menuItems;       // The items in the menu.
        protected SpriteFont spriteFont;        // SpriteFont associated with the menu.

        private Vector2 menuPosition;
        private Game1 gameRef;
        private Texture2D borderTexture;
        private Rectangle itemWindow;
        /// <summary>
        /// Reassigned for each party member during DrawMenu, so it holds whichever portrait was
        /// loaded last.
        /// </summary>
        private Texture2D portraitTexture;
        /// <summary>
        /// Kept so DrawMenu can load portraits by party member name on every draw.
        /// </summary>
        private ContentManager Content;
        /// <summary>
        /// 28% of the viewport height, which is 201 at a height of 720, and used as the vertical
        /// step between portraits.
        /// </summary>
        private int lineSpacing; // this is the size for the menu spacing

        /// <summary>
        /// The selected portrait is shifted this many pixels right, and the pointer is drawn 30
        /// pixels left of the shifted X.
        /// </summary>
        private const int OFFSET = 50;

        public SwitchMenuScreen(ContentManager Content, Game1 gameRef)
        {
            menuPosition = new Vector2(0, 0);
            menuItems = new List<string>();
            spriteFont = Content.Load<SpriteFont>(@"Fonts\charMenuFont");
            this.Content = Content;
            menu = new MenuComponent(spriteFont, 8);

            borderTexture = Content.Load<Texture2D>(@"Backgrounds\portrait");
            itemWindow = new Rectangle(0, 0, GameMenuScreen.width, GameMenuScreen.height);
            this.gameRef = gameRef;
            lineSpacing = (int)(0.28 * TileEngine.Engine.ViewportHeight);
        }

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
            // A 1400x720 viewport puts the first row at (200, 72).
            menuPosition.X = TileEngine.Engine.ViewportWidth / 7;
            menuPosition.Y = (int)(0.1 * TileEngine.Engine.ViewportHeight);
            // The list is empty on the first load and is filled by UpdateMenu.
            menu.SetMenuItems(menuItems);
            menu.SetPosition(menuPosition);
        }
        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void UpdateMenu()
        {
            
            // Rebuilt on every update from the members' Name values, in the order the Party
            // dictionary enumerates them.
            menuItems.Clear();
            foreach (KeyValuePair<string, Player> person in gameRef.gameInfo.Party)
            {
                menuItems.Add(person.Value.Name);
            }
            // A single blank entry is added when the party has fewer than 3 members, giving an
            // empty slot to select. A one-member party gets just two entries, e.g. ["Alan", ""].
            if (menuItems.Count < 3)
                menuItems.Add("");
            menu.SetMenuItems(menuItems);
            if (menu.HasFocus && !GameMenuScreen.screenFader.IsFadeOut && !GameMenuScreen.screenFader.IsFadeIn)
            {
                if (GameComponents.InputManager.KeyReleased(Keys.Enter) ||
                    GameComponents.InputManager.ButtonReleased(GameScreens.LogicalGamer.GetPlayerIndex(GameScreens.LogicalGamerIndex.One), Buttons.A))
                {
                    // The "Alan" entry cannot be swapped out, so selecting it only buzzes.
                    if (menuItems[menu.SelectedIndex].Equals("Alan"))
                    {
                        Game1.audioManager.PlayBuzzSound();
                    }
                    else
                    {
                        
                        // This reads the reserve menu's own item list, and an empty list means
                        // there is no one to swap in.
                        if (GameMenuScreen.reserveMenuScreen.MenuItems.Count == 0)
                        {
                            Game1.audioManager.PlayBuzzSound();
                        }
                        else
                        {
                            Game1.audioManager.PlaySelectSound();
                            // Input moves to the reserve menu at its first entry, and this menu's
                            // SelectedIndex is left unchanged.
                            GameMenuScreen.menuStatus = GameMenuScreen.MenuType.Reserve;
                            GameMenuScreen.reserveMenuScreen.Menu.SelectedIndex = 0;
                        }
                        
                    }
                }
                
                else if (GameComponents.InputManager.KeyReleased(Keys.G) ||
                         GameComponents.InputManager.ButtonReleased(GameScreens.LogicalGamer.GetPlayerIndex(GameScreens.LogicalGamerIndex.One), Buttons.B))
                {
                    //revert back to main page
                    Game1.audioManager.PlayBackSound();
                    // Fades back to the main menu and resets this list to its first slot.
                    GameMenuScreen.screenFader.IsFadeOut = true;
                    GameMenuScreen.menuStatus = GameMenuScreen.MenuType.Main;
                    menu.SelectedIndex = 0;
                }
                
            }
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void DrawMenu()
        {
            Game1.spriteBatch.Draw(borderTexture, itemWindow, Color.White);
            // Each portrait row starts at menuPosition.Y and moves down by lineSpacing per member.
            int heightOffset = (int)menuPosition.Y;
            foreach (KeyValuePair<string, Player> person in gameRef.gameInfo.Party)
            {
                // A square portrait with each side one eighth of the viewport width.
                Rectangle dest = new Rectangle(TileEngine.Engine.ViewportWidth / 7, heightOffset, TileEngine.Engine.ViewportWidth / 8, TileEngine.Engine.ViewportWidth / 8);
                portraitTexture = Content.Load<Texture2D>("Portraits\\menu" + person.Value.Name + "Portrait");
                // The blank entry is never a Party key, so when the empty slot is selected no
                // portrait is shifted here.
                if(gameRef.gameInfo.Party.ContainsKey(menuItems[menu.SelectedIndex]))
                {
                    if(gameRef.gameInfo.Party[menuItems[menu.SelectedIndex]].Name.Equals(person.Value.Name))
                    {
                        dest.X = dest.X + OFFSET;
                        Vector2 spot = new Vector2((dest.X - 30), (float)dest.Y);
                        Game1.spriteBatch.Draw(Game1.pointerTexture, spot, Color.White);
                    }
                }

                Game1.spriteBatch.Draw(portraitTexture, dest, Color.White);

                

                // The row advances even when nothing was shifted, keeping the rows evenly spaced.
                heightOffset += lineSpacing;
            }
            // For the blank slot the pointer goes at X 20 on the row below the members; with Y 72
            // and spacing 201, index 2 puts it at 474.
            if (menuItems[menu.SelectedIndex].Equals(""))
            {
                Game1.spriteBatch.Draw(Game1.pointerTexture, new Vector2(20, menuPosition.Y + (menu.SelectedIndex * lineSpacing)), Color.White);
            }
        }
    }
}
