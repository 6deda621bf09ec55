/*
 * Shows the player's items from the shared GamePlayScreen.itemList in an ItemMenuComponent, along
 * with the selected item's description, and handles confirm and back input. LoadMenu places and
 * highlights the menu. UpdateMenu rebuilds the entries from itemList on every call and refreshes
 * the description. On confirm with a usable item, it fades out and hands control to the Character
 * menu through GameMenuScreen's static state; on back, it returns to Main. DrawMenu draws the
 * background, then the description text, then the entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using test.GameScreens;
using test.GameComponents;
using test.TileEngine;
using Microsoft.Xna.Framework.Input;

namespace test.MenuScreens
{
    public class ItemMenuScreen : MenuScreen
    {
        protected ItemMenuComponent menu;
        protected List<String> menuItems;
        protected SpriteFont spriteFont;

        Texture2D borderTexture;
        String itemDescription = "";
        Vector2 menuPosition;

        Rectangle itemWindow;

        public ItemMenuScreen(ContentManager Content, Game1 gameRef)
        {
            menuPosition = new Vector2(0, 0);

            menuItems = new List<string>();
            spriteFont = Content.Load<SpriteFont>(@"Fonts\dialogueFont");
            menu = new ItemMenuComponent(spriteFont, 0, 12, 2, "MenuUsable");

            borderTexture = Content.Load<Texture2D>(@"Backgrounds\descBG");

            // The window covers the full width and height that GameMenuScreen reports.
            itemWindow = new Rectangle(0, 0, GameMenuScreen.width, GameMenuScreen.height);
        }

        #region MenuScreen Members
        public override MenuComponent Menu
        {
            get { return menu; }
        }

        public override List<string> MenuItems
        {
            get { return menuItems; }
        }
        #endregion
        

        public override void LoadMenu()
        {
            menu.Highlight = true;
            // Both coordinates come from the viewport width: at 800 pixels wide, X is 160 and Y is
            // 40.
            menuPosition.X = (Engine.ViewportWidth / 5);
            menuPosition.Y = (Engine.ViewportWidth / 20);

            // ElementAt throws on an empty list, so an empty inventory gets a blank description
            // instead.
            if (GamePlayScreen.itemList.Count != 0)
                itemDescription = GamePlayScreen.itemList.ElementAt(menu.SelectedIndex).ItemDesc;
            else
                itemDescription = "";

            menu.SetMenuItems(menuItems);

            menu.SetPosition(menuPosition);
        }

        public override void UpdateMenu()
        {
            // Clearing and rebuilding on each call keeps amounts and removed items in step with
            // itemList. Each entry joins name, amount and type with '^', for example
            // "Potion^3^Usable".
            menuItems.Clear();

            foreach (Item item in GamePlayScreen.itemList)
            {
                menuItems.Add(item.ItemName + "^" + item.ItemAmount + "^" + item.ItemType);
            }

            if (GamePlayScreen.itemList.Count != 0)
                itemDescription = GamePlayScreen.itemList.ElementAt(menu.SelectedIndex).ItemDesc;
            else
                itemDescription = "";

            menu.SetMenuItems(menuItems);

            // Input is ignored while the fader is running in either direction, so a press during a
            // transition cannot start another switch.
            if ((menu.HasFocus) && (!GameMenuScreen.screenFader.IsFadeOut) && (!GameMenuScreen.screenFader.IsFadeIn))
            {
                if (InputManager.KeyReleased(Keys.Enter) || (InputManager.ButtonReleased((LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)), Buttons.A)))
                {
                    // The index is stored before the usability check, so it is recorded even when
                    // the buzz plays.
                    GameMenuScreen.prevIndex = menu.SelectedIndex;
                    
                    if (GamePlayScreen.itemList.Count != 0)
                    {
                        // Only items typed "MenuUsable" or "Usable" can be chosen here; every
                        // other type gets the buzz sound.
                        if (GamePlayScreen.itemList.ElementAt(menu.SelectedIndex).ItemType.Equals("MenuUsable") ||
                            GamePlayScreen.itemList.ElementAt(menu.SelectedIndex).ItemType.Equals("Usable"))
                        {
                            GameMenuScreen.screenFader.IsFadeOut = true;
                            Game1.audioManager.PlaySelectSound();
                            GameMenuScreen.menuStatus = GameMenuScreen.MenuType.Character;
                            // Item is recorded as the previous status, so the Character menu is
                            // entered knowing it came from this screen.
                            GameMenuScreen.prevStatus = GameMenuScreen.MenuType.Item;
                        }
                        else
                            Game1.audioManager.PlayBuzzSound();
                    }
                }
                else if (InputManager.KeyReleased(Keys.G) || (InputManager.ButtonReleased((LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)), Buttons.B)))
                {
                    GameMenuScreen.screenFader.IsFadeOut = true;
                    GameMenuScreen.menuStatus = GameMenuScreen.MenuType.Main;
                    // The selection is reset so the list starts at the first entry when it is next
                    // opened.
                    menu.SelectedIndex = 0;
                }
            }
        }

        public override void DrawMenu()
        {
            // The background goes first so that the description and entries drawn afterwards
            // appear on top of it.
            Game1.spriteBatch.Draw(borderTexture, itemWindow, Color.White);
            Game1.spriteBatch.DrawString(spriteFont, itemDescription, ItemMenuComponent.descVector, Color.White);

            menu.Draw(Game1.spriteBatch, spriteFont.LineSpacing, menu.Highlight);
        }

    }
}
