/*
 * Battle-time item picker. Each update rebuilds the rows from GamePlayScreen.itemList and
 * refreshes the selected item's description. While the menu has focus, it answers confirm or
 * cancel by changing BattleScreen's menu state. Confirming a "Usable" or "BattleUsable" item
 * switches to the Character menu aimed at the team and records Item as the previous status, and
 * cancel goes back to the Action menu. DrawMenu draws only if the latest UpdateMenu saw focus, so
 * UpdateMenu must run before DrawMenu for anything to appear.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using test.TileEngine;
using test.GameScreens;
using test.GameComponents;
using test.GameInformation;

namespace test.MenuScreens
{
    public class BattleItemMenuScreen : MenuScreen
    {
        protected ItemMenuComponent menu;
        protected List<string> menuItems;
        protected SpriteFont spriteFont;

        private Texture2D borderTexture;
        private Texture2D windowTexture;

        private Vector2 menuPosition;
        private Rectangle itemWindow;

        string itemDescription = "";

        private bool updateRan;

        public BattleItemMenuScreen(ContentManager Content, Game1 gameRef)
        {
            menuPosition = new Vector2(0, 0);
            menuItems = new List<string>();

            spriteFont = Content.Load<SpriteFont>("Fonts/dialogueFont");
            menu = new ItemMenuComponent(spriteFont, 3, 12, 2, "BattleUsable");
            borderTexture = Content.Load<Texture2D>("Backgrounds/descBG");

            // A 1x1 opaque black texture stretched over itemWindow gives a full-screen black
            // backdrop beneath the border texture.
            windowTexture = new Texture2D(gameRef.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            windowTexture.SetData(new[] { new Color(0, 0, 0, 255) });
            itemWindow = new Rectangle(0, 0, Engine.ViewportWidth, Engine.ViewportHeight);

            // Nothing draws until an update has run with the menu focused.
            UpdateRan = false;
        }

        public override MenuComponent Menu
        {
            get { return menu; }
        }

        public override List<string> MenuItems
        {
            get { return menuItems; }
        }

        public bool UpdateRan { get => updateRan; set => updateRan = value; }

        public override void LoadMenu()
        {
            menu.Highlight = true;

            // Y is derived from the viewport width, not its height; with integer division a
            // 1280-wide viewport gives (256, 64).
            menuPosition.X = Engine.ViewportWidth / 5;
            menuPosition.Y = Engine.ViewportWidth / 20;

            // Indexing an empty itemList would throw, so an empty inventory gets an empty
            // description instead.
            if (GamePlayScreen.itemList.Count != 0)
                itemDescription = GamePlayScreen.itemList[menu.SelectedIndex].ItemDesc;
            else
                itemDescription = "";

            menu.SetMenuItems(menuItems);
            menu.SetPosition(menuPosition);
        }

        public override void UpdateMenu()
        {
            menuItems.Clear();

            foreach (var item in GamePlayScreen.itemList)
            {
                // Each row packs three caret-separated fields, name^amount^type, for the item menu
                // component to lay out.
                menuItems.Add(item.ItemName + "^" + item.ItemAmount + "^" + item.ItemType);
            }

            // This is re-read every update so the description follows the cursor as it moves.
            if (GamePlayScreen.itemList.Count != 0)
                itemDescription = GamePlayScreen.itemList[menu.SelectedIndex].ItemDesc;
            else
                itemDescription = "";

            menu.SetMenuItems(menuItems);

            if (menu.HasFocus)
            {
                // This records focus for DrawMenu; losing focus clears it and hides the whole
                // window.
                updateRan = true;

                if (InputManager.KeyReleased(Keys.Enter) ||
                  InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.A))
                    {
                        // With no items, confirm does nothing, not even a buzz.
                        if (menuItems.Count != 0)
                        {
                            // Only these two types can be chosen here; any other type buzzes.
                            if (GamePlayScreen.itemList[menu.SelectedIndex].ItemType.Equals("Usable") || GamePlayScreen.itemList[menu.SelectedIndex].ItemType.Equals("BattleUsable"))
                            {
                                if (GamePlayScreen.itemList.Count != 0)
                                {
                                    Game1.audioManager.PlaySelectSound();
                                    // This hands control to the Character menu to pick a team
                                    // member, and PrevStatus marks Item as the screen it came
                                    // from.
                                    BattleScreen.chooseMenuScreen.TargetingTeam = true;
                                    BattleScreen.MenuStatus = BattleScreen.MenuType.Character;
                                    BattleScreen.PrevStatus = BattleScreen.MenuType.Item;
                                }
                            }
                            else
                            {
                                Game1.audioManager.PlayBuzzSound();
                            }
                        }
                    }
                else if (InputManager.KeyReleased(Keys.G) ||
            InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.B))
                {
                    // Cancel only changes BattleScreen's state; this menu keeps its cursor.
                    BattleScreen.MenuStatus = BattleScreen.MenuType.Action;
                }

            }
            else
                updateRan = false;

            
        }

        public override void DrawMenu()
        {
            if (updateRan)
            {
                // Draw order matters: black fill, then border, then description text, with the
                // menu rows on top.
                Game1.spriteBatch.Draw(windowTexture, itemWindow, Color.White);
                Game1.spriteBatch.Draw(borderTexture, itemWindow, Color.White);
                Game1.spriteBatch.DrawString(spriteFont, itemDescription, ItemMenuComponent.descVector, Color.White);
                menu.Draw(Game1.spriteBatch, spriteFont.LineSpacing, menu.Highlight);
            }

        }
    }
}
