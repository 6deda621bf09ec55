/*
 * Builds and runs the equip submenu, which lists inventory items that fit the slot picked in the
 * character-equip menu for the character picked in the character menu. UpdateMenu rebuilds that
 * list on every call from GamePlayScreen.itemList, keeping items whose type matches the
 * character's weapon, accessory or armor type, and then handles confirm and back input. Confirming
 * puts any item already in the slot back into inventory, equips the chosen item through
 * GamePlayScreen.itemDict, calls RemoveItem with its name and returns menuStatus to CharEquip.
 * DrawMenu shows the character's equipment status and, while in Equip status, the stat changes the
 * highlighted item would cause. All selection state is read from the static menus on
 * GameMenuScreen, so their selected indices must be valid before these methods run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using test.GameComponents;
using test.GameScreens;
using test.TileEngine;
using test.GameInformation;


namespace test.MenuScreens
{
    public class EquipMenuScreen : MenuScreen
    {
        protected ItemMenuComponent menu;
        protected List<string> menuItems;
        protected SpriteFont spriteFont;
        /// <summary>
        /// The position of the equipment menu.
        /// </summary>
        private Vector2 menuPosition = new Vector2(0, 0);
        private Game1 gameRef;

        public EquipMenuScreen(ContentManager Content, Game1 gameRef)
        {
            menuItems = new List<string>();

            spriteFont = Content.Load<SpriteFont>(@"Fonts\dialogueFont");
            menu = new ItemMenuComponent(spriteFont,3,10,1,"");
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

        public override void LoadMenu()
        {
            menu.Highlight = false;
            // Places the menu at 60% of the viewport width and 10% of its height, truncated to
            // whole pixels; an 800x600 viewport gives (480, 60).
            menuPosition.X = (int)(Engine.ViewportWidth*0.6);
            menuPosition.Y = (int)(Engine.ViewportHeight * 0.1);
            menu.SetMenuItems(menuItems);
            menu.SetPosition(menuPosition);
            menu.ModifiedEmptyVector = true;
        }

        public override void UpdateMenu()
        {
            // The list is rebuilt from scratch each update so it follows inventory changes, such
            // as the removal that follows an equip.
            menuItems.Clear();
            
            // The slot is the text before the first ':' of the selected equip-menu entry, so
            // "Weapon: Sword" gives "Weapon". The character key is the first line of the selected
            // character-menu entry. Any slot other than the three handled here leaves the list
            // empty.
            if (GameMenuScreen.charEquipMenuScreen.MenuItems[GameMenuScreen.charEquipMenuScreen.Menu.SelectedIndex].Split(':')[0] == "Weapon")
            {
                foreach (Item item in GamePlayScreen.itemList)
                {
                    if (item.ItemType == gameRef.gameInfo.Party[GameMenuScreen.characterMenuScreen.MenuItems[GameMenuScreen.characterMenuScreen.Menu.SelectedIndex].Split('\n')[0]].WeaponType)
                    {
                        // Each entry is stored as name^amount^null, and later code takes the name
                        // back with Split('^')[0], so an item name must not contain '^'.
                        menuItems.Add(item.ItemName + "^" + item.ItemAmount + "^" + "null");
                    }
                }
            }
            else if (GameMenuScreen.charEquipMenuScreen.MenuItems[GameMenuScreen.charEquipMenuScreen.Menu.SelectedIndex].Split(':')[0] == "Accessory")
            {
                foreach (Item item in GamePlayScreen.itemList)
                {
                    if (item.ItemType == gameRef.gameInfo.Party[GameMenuScreen.characterMenuScreen.MenuItems[GameMenuScreen.characterMenuScreen.Menu.SelectedIndex].Split('\n')[0]].AccessoryType)
                    {
                        menuItems.Add(item.ItemName + "^" + item.ItemAmount + "^" + "null");
                    }
                }
            }
            else if (GameMenuScreen.charEquipMenuScreen.MenuItems[GameMenuScreen.charEquipMenuScreen.Menu.SelectedIndex].Split(':')[0] == "Armor")
            {
                foreach (Item item in GamePlayScreen.itemList)
                {
                    if (item.ItemType == gameRef.gameInfo.Party[GameMenuScreen.characterMenuScreen.MenuItems[GameMenuScreen.characterMenuScreen.Menu.SelectedIndex].Split('\n')[0]].ArmorType)
                    {
                        menuItems.Add(item.ItemName + "^" + item.ItemAmount + "^" + "null");
                    }
                }
            }
            
            menu.SetMenuItems(menuItems);// so that selected index is in the right place and right display
            // Input is ignored while the shared screen fader is fading in or out.
            if (menu.HasFocus && !GameMenuScreen.screenFader.IsFadeOut && !GameMenuScreen.screenFader.IsFadeIn)
            {
                if((InputManager.KeyReleased(Keys.Enter) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.A)))
                {
                    // With an empty list, Enter still returns to CharEquip, but nothing is
                    // equipped.
                    if (menuItems.Count != 0)
                    {
                            // When the slot in EquipDict holds anything other than "<Empty>", that
                            // item goes back into inventory before the new one is equipped, so a
                            // swap keeps the old item.
                            if(gameRef.gameInfo.Party[GameMenuScreen.characterMenuScreen.MenuItems[GameMenuScreen.characterMenuScreen.Menu.SelectedIndex].Split('\n')[0]].EquipDict[GameMenuScreen.charEquipMenuScreen.MenuItems[GameMenuScreen.charEquipMenuScreen.Menu.SelectedIndex].Split(':')[0]] != "<Empty>")
                            {
                                gameRef.gamePlayScreen.AddItem(gameRef.gameInfo.Party[GameMenuScreen.characterMenuScreen.MenuItems[GameMenuScreen.characterMenuScreen.Menu.SelectedIndex].Split('\n')[0]].EquipDict[GameMenuScreen.charEquipMenuScreen.MenuItems[GameMenuScreen.charEquipMenuScreen.Menu.SelectedIndex].Split(':')[0]]);
                            }
                            //equip changes
                            Game1.audioManager.PlayEquipSound();
                            // Equip runs before RemoveItem, and both take the item name from the
                            // same entry of menuItems, which is not rebuilt until the next update.
                            GamePlayScreen.itemDict[menuItems[menu.SelectedIndex].Split('^')[0]].Equip(gameRef.gameInfo.Party[GameMenuScreen.characterMenuScreen.MenuItems[GameMenuScreen.characterMenuScreen.Menu.SelectedIndex].Split('\n')[0]], GameMenuScreen.charEquipMenuScreen.MenuItems[GameMenuScreen.charEquipMenuScreen.Menu.SelectedIndex].Split(':')[0]);
                            gameRef.gamePlayScreen.RemoveItem(menuItems[menu.SelectedIndex].Split('^')[0]);
                    }
                // Resetting the index to 0 makes the list open at its first entry the next time
                // this menu is shown.
                GameMenuScreen.menuStatus = GameMenuScreen.MenuType.CharEquip;
                menu.SelectedIndex = 0;
                    }
                else if (InputManager.KeyReleased(Keys.G) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.B))
                    {
                        GameMenuScreen.menuStatus = GameMenuScreen.MenuType.CharEquip;
                        menu.SelectedIndex = 0;
                    }
            }
        }

        public override void DrawMenu()
        {
            menu.Draw(Game1.spriteBatch, spriteFont.LineSpacing, menu.Highlight);
            // The character's equipment status text is drawn at the fixed point (100, 250).
            Game1.spriteBatch.DrawString(spriteFont, gameRef.gameInfo.Party[GameMenuScreen.characterMenuScreen.MenuItems[GameMenuScreen.characterMenuScreen.Menu.SelectedIndex].Split('\n')[0]].returnEquipStatus(), new Vector2(100,250), Color.White);
            // The column of stat changes starts two lines above y=250; with a LineSpacing of 20
            // the first value is drawn at (250, 210).
            Vector2 statPosition = new Vector2(250,250-2*spriteFont.LineSpacing);
            // The changes are drawn only when there are items and this menu is the active one, so
            // they disappear once control goes back to CharEquip.
            if (menuItems.Count != 0 && GameMenuScreen.menuStatus == GameMenuScreen.MenuType.Equip)
            {
                Player player = gameRef.gameInfo.Party[GameMenuScreen.characterMenuScreen.MenuItems[GameMenuScreen.characterMenuScreen.Menu.SelectedIndex].Split('\n')[0]];
                int[] statChanges = player.returnStatusChange(GamePlayScreen.itemDict[menuItems[menu.SelectedIndex].Split('^')[0]].ItemStats, GameMenuScreen.charEquipMenuScreen.MenuItems[GameMenuScreen.charEquipMenuScreen.Menu.SelectedIndex].Split(':')[0]);
                for (int i = 0; i < statChanges.Count();i++)
                {
                    // Gains are drawn in green with a leading plus sign, and losses in red with
                    // their own minus sign.
                    if (statChanges[i] > 0)
                    {
                        Game1.spriteBatch.DrawString(spriteFont, "(+" + statChanges[i] + ")",statPosition, Color.LightGreen);
                        
                    }
                    else if (statChanges[i] < 0)
                    {
                        Game1.spriteBatch.DrawString(spriteFont, "("+statChanges[i]+")", statPosition, Color.Red);
                        
                    }
                    // A zero change draws nothing but still moves down a line, so each index of
                    // statChanges keeps its own row.
                    statPosition.Y += spriteFont.LineSpacing;
                }
            }
            
        }
    }
}
