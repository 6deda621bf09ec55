using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using test.GameComponents;
using test.GameScreens;
using test.GameInformation;

namespace test.MenuScreens
{
    /// <summary>
    /// Picks how many of the item chosen in the buy or sell list change hands, then trades them.
    /// ShopMenuScreen.prevStatus tells which list it came from.
    /// </summary>
    public class QuantityShopScreen : MenuScreen
    {
        private const int MAX_AMOUNT = 99;

        /// <summary>
        /// Holds focus only: the amount is not a list, so it has no entries.
        /// </summary>
        protected MenuComponent menu;
        protected List<string> menuItems;
        protected SpriteFont spriteFont;

        private Texture2D windowTexture;
        private Rectangle selectionWindow;
        private Game1 gameRef;
        private int quantity;

        public QuantityShopScreen(ContentManager Content, Game1 gameRef)
        {
            this.gameRef = gameRef;
            menuItems = new List<string>();
            spriteFont = Content.Load<SpriteFont>(@"Fonts\dialogueFont");
            menu = new MenuComponent(spriteFont, 3);
            // A box in the middle of the screen, over the list it came from.
            selectionWindow = new Rectangle(ShopMenuScreen.width / 3, ShopMenuScreen.height * 2 / 5,
                ShopMenuScreen.width / 3, ShopMenuScreen.height / 5);
            windowTexture = new Texture2D(gameRef.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            windowTexture.SetData(new Color[] { new Color(8, 75, 91, 255) });
            quantity = 1;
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
            menu.SetMenuItems(menuItems);
        }

        public override void UpdateMenu()
        {
            // Every visit starts at one.
            if (!menu.HasFocus)
            {
                quantity = 1;
                return;
            }
            if (ShopMenuScreen.screenFader.IsFadeOut || ShopMenuScreen.screenFader.IsFadeIn)
                return;

            Item item = SelectedItem();
            int max = MaxQuantity(item);
            PlayerIndex playerIndex = LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One);

            // Up and Down step the amount, wrapping between 1 and the most that can be traded.
            int amount = quantity;
            if (MenuComponent.Pressed(Keys.Up, Buttons.DPadUp, Buttons.LeftThumbstickUp))
                amount = amount >= max ? 1 : amount + 1;
            else if (MenuComponent.Pressed(Keys.Down, Buttons.DPadDown, Buttons.LeftThumbstickDown))
                amount = amount <= 1 ? Math.Max(max, 1) : amount - 1;
            if (amount != quantity)
            {
                quantity = amount;
                Game1.audioManager.PlayNavSound();
            }

            if (InputManager.KeyReleased(Keys.Enter) || InputManager.ButtonReleased(playerIndex, Buttons.A))
            {
                // Nothing can be traded when the bag already holds the most of it.
                if (quantity > max)
                {
                    Game1.audioManager.PlayBuzzSound();
                    return;
                }
                if (ShopMenuScreen.prevStatus == ShopMenuScreen.MenuType.Buy)
                {
                    gameRef.gameInfo.RemoveGold(quantity * item.ItemCost);
                    for (int i = 0; i < quantity; i++)
                        gameRef.gamePlayScreen.AddItem(item.ItemName);
                }
                else
                {
                    gameRef.gameInfo.AddGold(quantity * (item.ItemCost / GameInfo.SHOPSELLVALUE));
                    for (int i = 0; i < quantity; i++)
                        gameRef.gamePlayScreen.RemoveItem(item.ItemName);
                    // A sold-out last entry leaves the list: the sell cursor comes back inside it
                    // before the sell list reads its description.
                    MenuComponent sellMenu = ShopMenuScreen.sellShopScreen.Menu;
                    sellMenu.SelectedIndex = Math.Min(sellMenu.SelectedIndex, Math.Max(GamePlayScreen.itemList.Count - 1, 0));
                }
                Game1.audioManager.PlayPositiveSound();
                ShopMenuScreen.menuStatus = ShopMenuScreen.prevStatus;
            }
            else if (InputManager.KeyReleased(Keys.G) || InputManager.ButtonReleased(playerIndex, Buttons.B))
            {
                Game1.audioManager.PlayBackSound();
                ShopMenuScreen.menuStatus = ShopMenuScreen.prevStatus;
            }
        }

        /// <summary>
        /// The item under the cursor of the list this screen came from.
        /// </summary>
        private Item SelectedItem()
        {
            MenuScreen list = ShopMenuScreen.prevStatus == ShopMenuScreen.MenuType.Buy ?
                (MenuScreen)ShopMenuScreen.buyShopScreen : ShopMenuScreen.sellShopScreen;
            return GamePlayScreen.itemDict[list.MenuItems[list.Menu.SelectedIndex].Split('^')[0]];
        }

        /// <summary>
        /// Buying is bounded by the gold and by the bag's cap of 99; selling by the amount owned.
        /// </summary>
        private int MaxQuantity(Item item)
        {
            if (ShopMenuScreen.prevStatus == ShopMenuScreen.MenuType.Buy)
                return Math.Min(gameRef.gameInfo.Gold / item.ItemCost, MAX_AMOUNT - item.ItemAmount);
            return item.ItemAmount;
        }

        public override void DrawMenu()
        {
            Item item = SelectedItem();
            int price = ShopMenuScreen.prevStatus == ShopMenuScreen.MenuType.Buy ?
                item.ItemCost : item.ItemCost / GameInfo.SHOPSELLVALUE;
            string text = item.ItemName + "\nQuantity: " + quantity + "\nTotal: " + quantity * price + " G";

            Game1.spriteBatch.Draw(windowTexture, selectionWindow, Color.White);
            Game1.spriteBatch.DrawString(spriteFont, text, new Vector2(selectionWindow.X + ShopMenuScreen.TEXTPADDING,
                selectionWindow.Y + ShopMenuScreen.TEXTPADDING), Color.White);
        }
    }
}
