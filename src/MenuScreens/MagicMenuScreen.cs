/*
 * Lists the magic skills of the party member picked on the character menu and marks which ones can
 * be cast from the field menu. Choosing a usable spell hands control back to the character menu so
 * a target can be chosen. Each entry is a string of the form name^cost MP^flag, and the code
 * splits it on '^' to get the skill name and whether it is usable. All coordination happens
 * through static state on GameMenuScreen: menuStatus, prevStatus, prevIndex, screenFader and
 * characterMenuScreen.
 */
using System;
using System.Collections.Generic;
using test.GameComponents;
using test.TileEngine;
using test.GameScreens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using test.GameInformation;

namespace test.MenuScreens
{
    public class MagicMenuScreen : MenuScreen
    {
        protected ItemMenuComponent menu;
        protected List<string> menuItems;
        protected SpriteFont spriteFont;

        private Texture2D borderTexture;
        private Vector2 menuPosition;
        private string itemDescription = "";
        private Rectangle itemWindow;
        private Game1 gameRef;

        /// <summary>
        /// Set to the name part of the chosen entry when a usable spell is confirmed.
        /// </summary>
        string selectedMagic;

        public string SelectedMagic
        {
            set { selectedMagic = value; }
            get { return selectedMagic; }
        }

        public MagicMenuScreen(ContentManager Content, Game1 gameRef)
        {
            menuPosition = new Vector2(0, 0);
            menuItems = new List<string>();
            spriteFont = Content.Load<SpriteFont>("Fonts\\dialogueFont");
            menu = new ItemMenuComponent(spriteFont, 1, 12, 2,"MenuUsable");
            borderTexture = Content.Load<Texture2D>(@"Backgrounds\descBG");
            itemWindow = new Rectangle(0, 0, GameMenuScreen.width, GameMenuScreen.height);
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
            menu.Highlight = true;
            // Both coordinates scale with viewport width; a width of 1200 puts the list at (200,
            // 60).
            menuPosition.X = Engine.ViewportWidth / 6;
            menuPosition.Y = Engine.ViewportWidth / 20;
            itemDescription = "";
            menu.SetMenuItems(menuItems);
            menu.SetPosition(menuPosition);
        }

        public override void UpdateMenu()
        {
            // The list is rebuilt only while focused and arriving from the character menu, so it
            // always reflects that screen's current selection.
            if (menu.HasFocus == true && GameMenuScreen.prevStatus == (GameMenuScreen.MenuType.Character))
            {
                menuItems.Clear();
                // The party lookup key is the first line of the selected character menu entry.
                Player p = gameRef.gameInfo.Party[GameMenuScreen.characterMenuScreen.MenuItems[GameMenuScreen.characterMenuScreen.Menu.SelectedIndex].Split('\n')[0]];
                foreach (Skill s in p.SkillList)
                {
                    // Only activated skills of type "Magic" appear. The third field stays empty
                    // when MP is below the cost or the skill is battle-only. For example, with
                    // cost 5 and MP 3 the entry is name^5 MP^.
                    if (p.SkillActivated(s) && s.Type.Equals("Magic"))
                    {
                        if (p.MP < s.Cost || s.BattleOnly)
                            menuItems.Add(s.Name + "^" + s.Cost + " MP^");
                        else
                            menuItems.Add(s.Name + "^" + s.Cost + " MP^Usable");
                    }
                }
                // The description comes from GamePlayScreen.skillDict, keyed by the name of the
                // entry at the menu's current index in the rebuilt list.
                if(p.ActivatedMagicExists)
                    itemDescription = GameScreens.GamePlayScreen.skillDict[MenuItems[menu.SelectedIndex].Split('^')[0]].Desc;
                else itemDescription = "";
                p = null;
                menu.SetMenuItems(menuItems);
            }
           
            // Input is ignored while a screen fade is running, so a keypress cannot change menus
            // in mid-transition.
            if (menu.HasFocus == true && !GameMenuScreen.screenFader.IsFadeOut && !GameMenuScreen.screenFader.IsFadeIn)
            {
                if (InputManager.KeyReleased(Keys.Enter) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.A))
                {
                    if (menuItems.Count != 0)
                    {
                        // Every entry holds two carets, so Split('^') always yields three parts
                        // and index 2 is present even when the flag is empty.
                        if (menuItems[menu.SelectedIndex].Split('^')[2].Equals("Usable"))
                        {

                            // Fades to the character menu with prevStatus set to Magic so that
                            // screen knows a spell target is being chosen. Its selection is reset
                            // to the first member.
                            GameMenuScreen.screenFader.IsFadeOut = true;
                            GameMenuScreen.menuStatus = GameMenuScreen.MenuType.Character;
                            GameMenuScreen.prevStatus = GameMenuScreen.MenuType.Magic;
                            GameMenuScreen.characterMenuScreen.Menu.SelectedIndex = 0;
                            SelectedMagic = menuItems[menu.SelectedIndex].Split('^')[0];
                            Game1.audioManager.PlaySelectSound();

                        }
                        else
                        {
                            // Entries that are unaffordable or battle-only only play a buzz.
                            Game1.audioManager.PlayBuzzSound();
                        }
                    }
                }
                else if (InputManager.KeyReleased(Keys.G) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.Y))
                {
                    // Backs out to the character menu with prevStatus Main and prevIndex 1, and
                    // resets this list's selection for the next visit.
                    GameMenuScreen.screenFader.IsFadeOut = true;
                    GameMenuScreen.menuStatus = GameMenuScreen.MenuType.Character;
                    GameMenuScreen.prevStatus = GameMenuScreen.MenuType.Main;
                    GameMenuScreen.prevIndex = 1;
                    menu.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Draws the background first, then the description, then the list, so later items appear
        /// on top.
        /// </summary>
        public override void DrawMenu()
        {
            Game1.spriteBatch.Draw(borderTexture, itemWindow, Color.White);
            Game1.spriteBatch.DrawString(spriteFont, itemDescription, ItemMenuComponent.descVector, Color.White);
            menu.Draw(Game1.spriteBatch, spriteFont.LineSpacing, menu.Highlight);
        }

    }
}
