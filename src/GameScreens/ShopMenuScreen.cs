/*
 * Runs a shop as one game screen that hosts four sub-menus (buy/sell choice, buy, sell and
 * quantity), routing input and drawing through the shared static menuStatus. LoadContent must run
 * before Update or Draw, because it creates the sub-screens and collects their menus. InvokeMenu
 * resets the status to the buy/sell choice and fills shopContents from an event's arguments. Each
 * frame, Update focuses only the menu whose MenuStatus matches the current status, and Draw layers
 * the active screen, with the quantity menu drawn on top of the screen recorded in prevStatus.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using test.MenuScreens;
using test.GameComponents;

namespace test.GameScreens
{
    public class ShopMenuScreen : GameScreen
    {
        /// <summary>
        /// Update compares these integer values (BuySell 0 through Confirm 4) with each menu's
        /// MenuStatus, so reordering them changes which menu gains focus.
        /// </summary>
        public enum MenuType { BuySell, Buy, Sell, Quantity, Confirm };

        #region Fields
        public const int TEXTPADDING = 10;
        Rectangle goldWindow;
        Texture2D windowTexture, borderTexture;
        public static BuySellShopScreen buySellShopScreen;
        public static SellShopScreen sellShopScreen;
        public static BuyShopScreen buyShopScreen;
        public static QuantityShopScreen quantityShopScreen;
        public static List<MenuScreen> menuScreens;
        List<MenuComponent> menuComponentList;
        public static ScreenManager manager;
        public static ScreenFader screenFader;
        Game game;
        /// <summary>
        /// These are public static so other code can switch menus. In Draw, prevStatus chooses
        /// which screen appears beneath the quantity menu.
        /// </summary>
        public static MenuType menuStatus, prevStatus;
        public static int prevIndex;
        public static int width, height;
        public static List<String> shopContents;
        #endregion
        #region Constructors
        public ShopMenuScreen(Game game, ScreenManager screenManager)
            : base(game)
        {
            width = TileEngine.Engine.ViewportWidth;
            height = TileEngine.Engine.ViewportHeight;
            this.game = game;
            Content = Game.Content;
            manager = screenManager;
            menuStatus = MenuType.BuySell;
            prevStatus = MenuType.BuySell;
            prevIndex = 0;
            menuComponentList = new List<MenuComponent>();
            screenFader = new ScreenFader(game);
            shopContents = new List<string>();
            // With an 800x600 viewport: width/5 is 160 and 10% of the width is 80, so X is
            // 800-160-80=560 and Y is 60. That gives a 160x40 box whose right edge sits 10% in
            // from the viewport's right side.
            goldWindow = new Rectangle((int)(width - (int)(width / 5) - TileEngine.Engine.ViewportWidth * 0.10),
                (int)(TileEngine.Engine.ViewportHeight * 0.10), width / 5, 40);
        }
        #endregion
        protected override void LoadContent()
        {
            buySellShopScreen = new BuySellShopScreen(Game.Content, GameRef);
            sellShopScreen = new SellShopScreen(Game.Content, GameRef);
            buyShopScreen = new BuyShopScreen(Game.Content, GameRef);
            quantityShopScreen = new QuantityShopScreen(Game.Content, GameRef);
            menuScreens = new List<MenuScreen>();
            menuScreens.Add(buySellShopScreen);
            menuScreens.Add(buyShopScreen);
            menuScreens.Add(sellShopScreen);
            menuScreens.Add(quantityShopScreen);
            windowTexture = new Texture2D(GameRef.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            // A single translucent black pixel (alpha 75), stretched over goldWindow when drawn,
            // forms a dim backdrop.
            windowTexture.SetData(new Color[] { new Color(0, 0, 0, 75) });
            borderTexture = Content.Load<Texture2D>(@"Backgrounds\portrait");
            screenFader.LoadContent();
            screenFader.TransitionSpeed = 45;

            // menuComponentList ends up in the same order as menuScreens, one menu per screen.
            foreach (MenuScreen screen in menuScreens)
            {
                menuComponentList.Add(screen.Menu);
                screen.LoadMenu();
            }
            base.LoadContent();
        }
        public void InvokeMenu(String[] eventComponents)
        {
            shopContents.Clear();
            menuStatus = MenuType.BuySell;
            prevStatus = MenuType.BuySell;
            // Index 0 is skipped, so an array of length 0 or 1 leaves the shop empty. Underscores
            // become spaces, turning "Iron_Sword" into "Iron Sword".
            for (int i = 1; i < eventComponents.Length; i++)
            {
                shopContents.Add(eventComponents[i].Replace('_', ' '));
            }
        }
        public override void Update(GameTime gameTime)
        {
            foreach (MenuComponent mc in menuComponentList)
            {
                // Only the matching menu receives focus and input this frame. While the status is
                // Confirm, a menu updates only if its MenuStatus is 4.
                if (mc.MenuStatus == (int)menuStatus)
                {
                    mc.HasFocus = true;
                    mc.Update();
                }
                else mc.HasFocus = false;
            }
            if (menuStatus == MenuType.Buy)
            {
                buyShopScreen.UpdateSprites(gameTime);
            }
            // Every sub-screen's UpdateMenu runs each frame, whichever menu is active.
            foreach (MenuScreen screen in menuScreens)
            {
                screen.UpdateMenu();
            }
            screenFader.Update();

            base.Update(gameTime);
        }
        public override void Draw(GameTime gameTime)
        {
            // While fading out, no sub-menu is drawn, but the gold readout and the fader still
            // are.
            if (screenFader.IsFadeOut)
            {   }
            else
            {
                // elements to be put in specific screen

                if (menuStatus == MenuType.BuySell)
                    buySellShopScreen.DrawMenu();
                else if (menuStatus == MenuType.Sell)
                    sellShopScreen.DrawMenu();
                else if (menuStatus == MenuType.Buy)
                {
                    buyShopScreen.DrawMenu();
                    buyShopScreen.DrawSprites(gameTime);
                }
                else if (menuStatus == MenuType.Quantity)
                {
                    // The screen that opened the quantity menu is drawn first, so the quantity
                    // menu overlays it. Any other prevStatus draws the quantity menu alone.
                    if (prevStatus == MenuType.Sell)
                    {
                        sellShopScreen.DrawMenu();
                    }
                    else if (prevStatus == MenuType.Buy)
                    {
                        buyShopScreen.DrawMenu();
                        buyShopScreen.DrawSprites(gameTime);
                    }
                    quantityShopScreen.DrawMenu();
                }
            }
            // draw graphics here which will always be present
            Game1.spriteBatch.Draw(windowTexture, goldWindow, Color.White);
            SpriteFont goldFont = game.Content.Load<SpriteFont>(@"Fonts\dialogueFont");
            String goldText = GameRef.gameInfo.Gold + " G";
            // Right-aligned text: with X 560 and width 160, the right edge is 720, so text 50 wide
            // starts at 720-10-50=660.
            Game1.spriteBatch.DrawString(goldFont, goldText, new Vector2(goldWindow.X + goldWindow.Width
                - (TEXTPADDING + goldFont.MeasureString(goldText).X), goldWindow.Y + 5), Color.White);
            // The fader is drawn last so it covers everything else, the gold window included.
            screenFader.Draw();
            base.Draw(gameTime);
        }
    }
}
