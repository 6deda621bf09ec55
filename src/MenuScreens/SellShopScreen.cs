/*
 * Presents the player's inventory as a sell list in the shop. Each UpdateMenu call rebuilds the
 * rows from GamePlayScreen.itemList with a reduced price, refreshes the selected item's
 * description and reads input. Confirming switches ShopMenuScreen.menuStatus to the quantity step,
 * and backing out returns to the buy/sell choice with a fade.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using test.GameComponents;
using test.GameScreens;

namespace test.MenuScreens
{
    public class SellShopScreen : MenuScreen
    {
        protected ItemMenuComponent menu;
        protected List<string> menuItems;
        protected SpriteFont spriteFont;

        // New shop menu stuff
        private Vector2 menuPosition;
        private Texture2D borderTexture;
        private Rectangle itemWindow;
        /// <summary>
        /// Empty when the inventory is empty, so DrawString never gets null.
        /// </summary>
        private string itemDescription = "";

        public SellShopScreen(ContentManager Content, Game1 gameRef)
        {
            menuPosition = new Vector2(0f, 0f);
            menuItems = new List<string>();
            spriteFont = Content.Load<SpriteFont>("Fonts/dialogueFont");
            menu = new ItemMenuComponent(spriteFont, 2, 12, 1, "");

            borderTexture = Content.Load<Texture2D>("Backgrounds/descBG");
            itemWindow = new Rectangle(0, 0, ShopMenuScreen.width, ShopMenuScreen.height);
        }

        public override MenuComponent Menu
        {
            get { return menu; }
        }

        public override List<string> MenuItems
        {
            get { return menuItems; }
        }

        public override void LoadMenu()
        {
            menu.Highlight = true;

            menuPosition.X = 130;
            menuPosition.Y = 30;
            if (GamePlayScreen.itemList.Count != 0)
                itemDescription = GamePlayScreen.itemList[menu.SelectedIndex].ItemDesc;
            else
                itemDescription = "";
            menu.SetMenuItems(menuItems);
            menu.SetPosition(menuPosition);
        }

        public override void UpdateMenu()
        {
            // Rebuilt on every call so sales show at once. Row i always matches itemList[i], and
            // the description lookup by SelectedIndex relies on that.
            menuItems.Clear();
            foreach (Item item in GamePlayScreen.itemList)
            {
                // Fields are joined by '^', and the division binds first, so a cost of 100 with a
                // divisor of 2 shows as name^amount^50 G^null.
                menuItems.Add(item.ItemName + '^' + item.ItemAmount + '^' + item.ItemCost / GameInformation.GameInfo.SHOPSELLVALUE + " G" + '^' + "null");
            }
            if (GamePlayScreen.itemList.Count != 0)
                itemDescription = GamePlayScreen.itemList[menu.SelectedIndex].ItemDesc;
            else
                itemDescription = "";
            menu.SetMenuItems(menuItems);

            // Input is ignored while either fade runs, so a press cannot switch screens
            // mid-transition.
            if (menu.HasFocus
                    && !ShopMenuScreen.screenFader.IsFadeOut
                    && !ShopMenuScreen.screenFader.IsFadeIn)
            {
                if (InputManager.KeyReleased(Keys.Enter)
                    || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.A))
                {
                    // An empty list has nothing to sell, so confirm does nothing.
                    if (menuItems.Count != 0)
                    {
                        Game1.audioManager.PlaySelectSound();
                        ShopMenuScreen.menuStatus = ShopMenuScreen.MenuType.Quantity;
                        // Sell is recorded as the previous status for the quantity step.
                        ShopMenuScreen.prevStatus = ShopMenuScreen.MenuType.Sell;
                    }
                }
                else if (InputManager.KeyReleased(Keys.G)
                    || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.B))
                {
                    ShopMenuScreen.menuStatus = ShopMenuScreen.MenuType.BuySell;
                    // Selection and scroll offset are reset so the list reopens at the top.
                    menu.SelectedIndex = 0;
                    menu.resetOffset();
                    ShopMenuScreen.screenFader.IsFadeOut = true;
                }
            }
        }

        public override void DrawMenu()
        {
            // The background is drawn, then the description, then the list, so the text sits on
            // top. These calls go into Game1.spriteBatch and must run between its Begin and End.
            Game1.spriteBatch.Draw(borderTexture, itemWindow, Color.White);

            Game1.spriteBatch.DrawString(spriteFont, itemDescription, ItemMenuComponent.descVector, Color.White);
            menu.Draw(Game1.spriteBatch, spriteFont.LineSpacing, menu.Highlight);
            
        }
    }
}
