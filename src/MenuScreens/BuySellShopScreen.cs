#region File Description
//-----------------------------------------------------------------------------
// BuySellShopScreen.cs
// 
// Main shop Menu.

//-----------------------------------------------------------------------------
#endregion

using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using test.GameComponents;


namespace test.MenuScreens
{
    /// <summary>
    /// The shop menu for choosing between buying and selling.
    /// </summary>
    public class BuySellShopScreen : MenuScreen
    {
        /// <summary>
        /// A plain MenuComponent; its selected index picks Buy, Sell or Exit in UpdateMenu.
        /// </summary>
        protected MenuComponent menu;           // Self-contained Menu component class.
        protected List<string> menuItems;       // The items in the menu.
        protected SpriteFont spriteFont;        // SpriteFont associated with the menu.

        private Vector2 menuPosition;
        private Texture2D borderTexture;
        private Game1 gameRef;
        /// <summary>
        /// Sized to ShopMenuScreen's width and height, and the portrait background is stretched
        /// over it.
        /// </summary>
        private Rectangle itemWindow;

        public BuySellShopScreen(ContentManager Content, Game1 gameRef)
        {
            this.gameRef = gameRef;
            menuItems = new List<string>();
            spriteFont = Content.Load<SpriteFont>(@"Fonts\dialogueFont");
            menu = new MenuComponent(spriteFont, 0);
            borderTexture = Content.Load<Texture2D>(@"Backgrounds\portrait");
            // The shop dimensions are read once here, when the screen is constructed.
            itemWindow = new Rectangle(0, 0, GameScreens.ShopMenuScreen.width, GameScreens.ShopMenuScreen.height);
            menuPosition = new Vector2(0, 0);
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
            // Rebuilt on each load, and the order matters because UpdateMenu maps index 0 to Buy,
            // 1 to Sell and 2 to Exit.
            menuItems.Clear();
            menuItems.Add("Buy");
            menuItems.Add("Sell");
            menuItems.Add("Exit");
            // A fixed pixel position that does not depend on the viewport size.
            menuPosition.X = 137;
            menuPosition.Y = 137;
            menu.SetMenuItems(menuItems);
            menu.SetPosition(menuPosition);
        }

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void UpdateMenu()
        {
            // Input counts only while the shop status is BuySell and its fader is neither fading
            // out nor fading in, so presses during a transition are ignored.
            if (GameScreens.ShopMenuScreen.menuStatus == GameScreens.ShopMenuScreen.MenuType.BuySell &&
                !GameScreens.ShopMenuScreen.screenFader.IsFadeOut && !GameScreens.ShopMenuScreen.screenFader.IsFadeIn)
            {
                if (GameComponents.InputManager.KeyReleased(Keys.Enter) ||
                    GameComponents.InputManager.ButtonReleased(GameScreens.LogicalGamer.GetPlayerIndex(GameScreens.LogicalGamerIndex.One), Buttons.A))
                {
                    // The select sound plays for all three choices, Exit included.
                    Game1.audioManager.PlaySelectSound();
                    switch (menu.SelectedIndex)
                    {
                        //Buy
                        case 0:
                            // The buy screen's sprites are loaded before the status changes and
                            // the fade starts.
                            GameScreens.ShopMenuScreen.buyShopScreen.LoadSprites();
                            GameScreens.ShopMenuScreen.menuStatus = GameScreens.ShopMenuScreen.MenuType.Buy;
                            // Only the fade-out is started here, since the Buy status has already
                            // been set.
                            GameScreens.ShopMenuScreen.screenFader.IsFadeOut = true;
                            break;
                        //Sell
                        case 1:
                            // Sell reloads nothing before it fades out.
                            GameScreens.ShopMenuScreen.menuStatus = GameScreens.ShopMenuScreen.MenuType.Sell;
                            GameScreens.ShopMenuScreen.screenFader.IsFadeOut = true;
                            break;
                        //Exit
                        case 2:
                            // Resetting both this index and ShopMenuScreen.prevIndex makes the
                            // next shop visit open on Buy.
                            menu.SelectedIndex = 0;
                            GameScreens.ShopMenuScreen.prevIndex = 0;
                            GameScreens.GameMenuScreen.manager.ChangeScreens(gameRef.gamePlayScreen);
                            break;
                    }
                }


                // This is not an else branch, so G or B is checked on the same update as Enter or
                // A; it resets the selection like Exit does but plays no sound.
                if (GameComponents.InputManager.KeyReleased(Keys.G) ||
                   GameComponents.InputManager.ButtonReleased(GameScreens.LogicalGamer.GetPlayerIndex(GameScreens.LogicalGamerIndex.One), Buttons.B))
                {
                    menu.SelectedIndex = 0;
                    GameScreens.ShopMenuScreen.prevIndex = 0;
                    GameScreens.ShopMenuScreen.manager.ChangeScreens(gameRef.gamePlayScreen);
                }
            }
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void DrawMenu()
        {
            //quickly draws the portrait textrue from styled menu
            Game1.spriteBatch.Draw(borderTexture, itemWindow, Color.White);
            // Drawn after the portrait background so the text appears on top.
            menu.Draw(Game1.spriteBatch, spriteFont.LineSpacing, menu.Highlight);
        }
    }
}
