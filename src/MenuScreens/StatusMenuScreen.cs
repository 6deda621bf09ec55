/*
 * Shows the full status text of the party member selected on the character menu, drawn over a
 * portrait background. The only input it handles is the back key or button, which fades back to
 * the screen stored in GameMenuScreen.prevStatus. No state is kept between frames: the member and
 * text are fetched again on every draw.
 */
using System;
using System.Collections.Generic;
using test.GameComponents;
using test.GameScreens;
using Microsoft.Xna.Framework;
using test.TileEngine;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace test.MenuScreens
{
    public class StatusMenuScreen : MenuScreen
    {
        protected MenuComponent menu;
        protected List<string> menuItems;
        protected SpriteFont spriteFont;

        private Vector2 menuPosition;
        private Texture2D borderTexture;
        private Game1 gameRef;
        private Rectangle itemWindow;

        public StatusMenuScreen(ContentManager Content, Game1 gameRef)
        {
            menuItems = new List<string>();
            spriteFont = Content.Load<SpriteFont>("Fonts\\dialogueFont");
            menu = new MenuComponent(spriteFont, 4);
            borderTexture = Content.Load<Texture2D>(@"Backgrounds\portrait");
            itemWindow = new Rectangle(0, 0,GameMenuScreen.width, GameMenuScreen.height);
            
            menuPosition = new Vector2(0, 0);
            this.gameRef = gameRef;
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
        /// Nothing to prepare, because DrawMenu builds its text anew each frame.
        /// </summary>
        public override void LoadMenu()
        {

        }
        
        public override void UpdateMenu()
        {
            // Reacts only while the status page is the active menu and no fade is in progress.
            if (GameMenuScreen.menuStatus == GameMenuScreen.MenuType.Status && !GameMenuScreen.screenFader.IsFadeOut && !GameMenuScreen.screenFader.IsFadeIn)
            {
                if (InputManager.KeyReleased(Keys.G) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.Y))
                {
                    GameMenuScreen.screenFader.IsFadeOut = true;
                    // Returns to whichever screen prevStatus held, then resets prevStatus to Main
                    // with prevIndex 4.
                    GameMenuScreen.menuStatus = GameMenuScreen.prevStatus;
                    GameMenuScreen.prevStatus = GameMenuScreen.MenuType.Main;
                    GameMenuScreen.prevIndex = 4;
                }
            }
        }

        public override void DrawMenu()
        {
            Game1.spriteBatch.Draw(borderTexture, itemWindow, Color.White);

            String information = "";
            // The member is found by the first line of the selected character menu entry.
            GameInformation.Player p = gameRef.gameInfo.Party[GameMenuScreen.characterMenuScreen.MenuItems[GameMenuScreen.characterMenuScreen.Menu.SelectedIndex].Split('\n')[0]];
            information += p.returnAllStatus();
            // Every occurrence of "Alan" in the status text is replaced with
            // GamePlayScreen.HERO_NAME.
            information = information.Replace("Alan", GameScreens.GamePlayScreen.HERO_NAME);
            // Text starts at one ninth of the viewport width and a fixed 50 pixels down.
            Game1.spriteBatch.DrawString(spriteFont, information, new Vector2(Engine.ViewportWidth/9,50), Color.White);
        }
    }
}
