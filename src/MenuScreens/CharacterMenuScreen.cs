/*
 * Party roster used by the field game menu. Each update builds one row per party member from
 * returnBriefStatus, and the text before the row's first '\n' is used as that member's key in
 * Party. What confirm does depends on GameMenuScreen.prevStatus. It can finish an item use, send a
 * Main-menu choice (known from prevIndex) to the Status, equip, Magic or Skill screens, or apply
 * the chosen magic or skill from the caster row at prevIndex to the selected row. A transition
 * sets menuStatus, prevStatus and prevIndex together and usually starts a fade-out. Input is
 * ignored while screenFader is fading in or out.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using test.TileEngine;
using test.GameScreens;
using test.GameComponents;
using test.GameInformation;

namespace test.MenuScreens
{
    public class CharacterMenuScreen : MenuScreen
    {
        protected MenuComponent menu;
        protected List<string> menuItems;
        protected SpriteFont spriteFont;

        private Vector2 menuPosition;
        private Game1 gameRef;

        ContentManager Content;
        Texture2D borderTexture;
        Rectangle itemWindow;
        Texture2D portraitTexture;

        int lineSpacing;

        public CharacterMenuScreen(ContentManager Content, Game1 gameRef)
        {
            menuItems = new List<string>();

            spriteFont = Content.Load<SpriteFont>("Fonts/charMenuFont");
            menu = new MenuComponent(spriteFont, 6);
            borderTexture = Content.Load<Texture2D>("Backgrounds/portrait");
            itemWindow = new Rectangle(0, 0, GameMenuScreen.width, GameMenuScreen.height);

            // Portraits and menu rows share this spacing so they line up; a 720-pixel-high
            // viewport gives 201 pixels per party member.
            lineSpacing = (int)(Engine.ViewportHeight * 0.28);
            
            menuPosition = new Vector2(0, 0);
            this.gameRef = gameRef;
            this.Content = Content;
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
            // A 1280x720 viewport puts the first row at (384, 72), which is also the Y where
            // DrawMenu starts the portraits.
            menuPosition.X = (int)(Engine.ViewportWidth * 0.3);
            menuPosition.Y = (int)(Engine.ViewportHeight * 0.10);
            
            menu.SetMenuItems(menuItems);
            menu.SetPosition(menuPosition);
        }

        public override void UpdateMenu()
        {
            menuItems.Clear();

            // Rows are highlighted only while the game menu is in one of these states; in other
            // states the roster shows unhighlighted.
            if(GameMenuScreen.menuStatus == GameMenuScreen.MenuType.Main || GameMenuScreen.menuStatus == GameMenuScreen.MenuType.Status ||
                GameMenuScreen.menuStatus == GameMenuScreen.MenuType.Equip || GameMenuScreen.menuStatus == GameMenuScreen.MenuType.Skill ||
                GameMenuScreen.menuStatus == GameMenuScreen.MenuType.Magic)
            {
                menu.Highlight = true;
            }
            else
            {
                menu.Highlight = false;
            }
                     
            // DrawMenu walks the same Party dictionary, so row N and portrait N refer to the same
            // member.
            foreach (KeyValuePair<string, Player> entry in gameRef.gameInfo.Party)
            {
                menuItems.Add(entry.Value.returnBriefStatus());
            }

            menu.SetMenuItems(menuItems);

            if (menu.HasFocus && !GameMenuScreen.screenFader.IsFadeOut && !GameMenuScreen.screenFader.IsFadeIn)
            {
                if (InputManager.KeyReleased(Keys.Enter) ||
                  InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.A))
                {
                    // Coming from the item menu, prevIndex is the position in
                    // GamePlayScreen.itemList of the chosen item.
                    if (GameMenuScreen.prevStatus == GameMenuScreen.MenuType.Item)
                    {
                        // An item with a non-zero revival fraction can't be used on a living
                        // member.
                        if (playerAlive() && GameInfo.RevivalFraction(GamePlayScreen.itemList[GameMenuScreen.prevIndex].ItemName) != 0)
                        {
                            Game1.audioManager.PlayBuzzSound();
                        }
                        else if (playerAlive() || GameInfo.RevivalFraction(GamePlayScreen.itemList[GameMenuScreen.prevIndex].ItemName) != 0)
                        {
                            GamePlayScreen.itemList[GameMenuScreen.prevIndex].Use(gameRef.gameInfo.Party[menuItems[menu.SelectedIndex].Split('\n')[0]]);

                            // The amount is checked before RemoveItem runs, so 1 means this is the
                            // last copy. The row will vanish, so both cursors are reset to 0 and
                            // the item menu is sent back to its list.
                            if (GamePlayScreen.itemList[GameMenuScreen.prevIndex].ItemAmount == 1)
                            {
                                GameMenuScreen.menuStatus = GameMenuScreen.prevStatus;
                                GameMenuScreen.itemMenuScreen.Menu.SelectedIndex = 0;
                                (GameMenuScreen.itemMenuScreen.Menu as ItemMenuComponent).updateOffset();
                                menu.SelectedIndex = 0;
                            }

                            Game1.audioManager.PlayPositiveSound();
                            // The item is taken out of the inventory by name after its effect has
                            // been applied.
                            gameRef.gamePlayScreen.RemoveItem(GamePlayScreen.itemList[GameMenuScreen.prevIndex].ItemName);
                        }
                        else
                        {
                            Game1.audioManager.PlayBuzzSound();
                        }
                    }
                    else if (GameMenuScreen.prevStatus == GameMenuScreen.MenuType.Main)
                    {
                        // Coming from the Main menu, prevIndex is the main-menu row that was
                        // chosen, and it picks the next screen. Before leaving, prevIndex is
                        // overwritten with this roster's selection so the next screen knows which
                        // member is meant.
                        if (GameMenuScreen.prevIndex == 4)  // Clicked on Status Choice
                        {
                            Game1.audioManager.PlaySelectSound();
                            GameMenuScreen.screenFader.IsFadeOut = true;
                            GameMenuScreen.menuStatus = GameMenuScreen.MenuType.Status;
                            GameMenuScreen.prevStatus = GameMenuScreen.MenuType.Character;
                            GameMenuScreen.prevIndex = menu.SelectedIndex;
                        }
                        else if (GameMenuScreen.prevIndex == 3)  // Clicked on Equip Choice
                        {
                            Game1.audioManager.PlaySelectSound();
                            GameMenuScreen.screenFader.IsFadeOut = true;
                            GameMenuScreen.menuStatus = GameMenuScreen.MenuType.CharEquip;
                            GameMenuScreen.prevStatus = GameMenuScreen.MenuType.Character;
                            GameMenuScreen.prevIndex = menu.SelectedIndex;
                        }
                        else if (GameMenuScreen.prevIndex == 7)
                        {
                            Game1.audioManager.PlaySelectSound();
                            GameMenuScreen.screenFader.IsFadeOut = true;
                            GameMenuScreen.menuStatus = GameMenuScreen.MenuType.CharEquip;
                            GameMenuScreen.prevStatus = GameMenuScreen.MenuType.Character;
                            GameMenuScreen.prevIndex = menu.SelectedIndex;
                        }
                        else if (GameMenuScreen.prevIndex == 1)  // Clicked on Magic Choice
                        {
                            // Magic and Skill need a living member to act.
                            if (playerAlive())
                            {
                                Game1.audioManager.PlaySelectSound();
                                GameMenuScreen.screenFader.IsFadeOut = true;
                                GameMenuScreen.menuStatus = GameMenuScreen.MenuType.Magic;
                                GameMenuScreen.prevStatus = GameMenuScreen.MenuType.Character;
                                GameMenuScreen.prevIndex = menu.SelectedIndex;
                            }
                            else
                            {
                                Game1.audioManager.PlayBuzzSound();
                            }
                        }
                        else if (GameMenuScreen.prevIndex == 2)  // Clicked on Skill Choice
                        {
                            if (playerAlive())
                            {
                                GameMenuScreen.screenFader.IsFadeOut = true;
                                GameMenuScreen.menuStatus = GameMenuScreen.MenuType.Skill;
                                GameMenuScreen.prevStatus = GameMenuScreen.MenuType.Character;
                                GameMenuScreen.prevIndex = menu.SelectedIndex;
                                Game1.audioManager.PlaySelectSound();
                            }
                            else
                            {
                                Game1.audioManager.PlayBuzzSound();
                            }
                        }
                    }
                    else if (GameMenuScreen.prevStatus == GameMenuScreen.MenuType.Magic)
                    {
                        // The magic is looked up by the name the magic menu stored. The caster is
                        // the roster row at prevIndex, saved when leaving for Magic, and the
                        // target is the row now selected.
                        Skill magic = GamePlayScreen.skillDict[GameMenuScreen.magicMenuScreen.SelectedMagic];

                        double revivalFraction = GameInfo.RevivalFraction(magic.Name);

                        // The checks mirror the item rules: a normal spell can't target a
                        // knocked-out member, and a revival spell can't target a living one.
                        if (revivalFraction == 0 && gameRef.gameInfo.Party[menuItems[menu.SelectedIndex].Split('\n')[0]].HP <= 0)
                        {
                            Game1.audioManager.PlayBuzzSound();
                        }
                        else if (revivalFraction != 0 && gameRef.gameInfo.Party[menuItems[menu.SelectedIndex].Split('\n')[0]].HP > 0)
                        {
                            Game1.audioManager.PlayBuzzSound();
                        }
                        else if (gameRef.gameInfo.Party[menuItems[GameMenuScreen.prevIndex].Split('\n')[0]].MP >= magic.Cost)
                        {
                            Game1.audioManager.PlayPositiveSound();
                            magic.Use(gameRef.gameInfo.Party[menuItems[GameMenuScreen.prevIndex].Split('\n')[0]], gameRef.gameInfo.Party[menuItems[menu.SelectedIndex].Split('\n')[0]]);
                        }
                        else
                        {
                            Game1.audioManager.PlayBuzzSound();
                        }
                    }
                    else if (GameMenuScreen.prevStatus == GameMenuScreen.MenuType.Skill)
                    {
                        // The skill comes from the name SkillMenuScreen stored. The caster and
                        // target rows are taken the same way as for magic.
                        Skill skill = GamePlayScreen.skillDict[GameMenuScreen.skillMenuScreen.SelectedSkill];

                        double revivalFraction = GameInfo.RevivalFraction(skill.Name);

                        if (revivalFraction == 0 && gameRef.gameInfo.Party[menuItems[menu.SelectedIndex].Split('\n')[0]].HP <= 0)
                        {
                            Game1.audioManager.PlayBuzzSound();
                        }
                        else if (revivalFraction != 0 && gameRef.gameInfo.Party[menuItems[menu.SelectedIndex].Split('\n')[0]].HP > 0)
                        {
                            Game1.audioManager.PlayBuzzSound();
                        }
                        else if ((gameRef.gameInfo.Party[menuItems[GameMenuScreen.prevIndex].Split('\n')[0]].HP - skill.Cost) >= 1)
                        {
                            skill.Use(gameRef.gameInfo.Party[menuItems[GameMenuScreen.prevIndex].Split('\n')[0]], gameRef.gameInfo.Party[menuItems[menu.SelectedIndex].Split('\n')[0]]);
                            Game1.audioManager.PlayPositiveSound();
                        }
                        else
                        {
                            Game1.audioManager.PlayBuzzSound();
                        }
                    }
                    else if (GameMenuScreen.prevStatus == GameMenuScreen.MenuType.CharEquip)
                    {
                        // After returning from CharEquip, confirm opens CharEquip again for the
                        // member now selected.
                        GameMenuScreen.screenFader.IsFadeOut = true;
                        GameMenuScreen.menuStatus = GameMenuScreen.MenuType.CharEquip;
                        GameMenuScreen.prevStatus = GameMenuScreen.MenuType.Character;
                        GameMenuScreen.prevIndex = menu.SelectedIndex;
                        Game1.audioManager.PlaySelectSound();
                    }
                }
                else if (InputManager.KeyReleased(Keys.G) ||
                InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.B))
                {
                    // Cancel fades the screen only when going back to the item menu; every cancel
                    // returns to prevStatus.
                    if (GameMenuScreen.prevStatus == GameMenuScreen.MenuType.Item)
                        GameMenuScreen.screenFader.IsFadeOut = true;

                    GameMenuScreen.menuStatus = GameMenuScreen.prevStatus;

                    // When target selection for magic or skill is cancelled, the cursor goes back
                    // to the caster's row.
                    if (GameMenuScreen.prevStatus == GameMenuScreen.MenuType.Magic || GameMenuScreen.prevStatus == GameMenuScreen.MenuType.Skill)
                        menu.SelectedIndex = GameMenuScreen.prevIndex;
                }
            }
        }

        public override void DrawMenu()
        {
            Game1.spriteBatch.Draw(borderTexture, itemWindow, Color.White);
            // Portraits start at the menu's Y and step down by lineSpacing, in line with the menu
            // rows.
            int eachPos = (int)menuPosition.Y;
            foreach (KeyValuePair<string, Player> entry in gameRef.gameInfo.Party)
            {
                // A square portrait at a fixed x of 100, with a side of one eighth of the viewport
                // width.
                Rectangle window = new Rectangle(100, eachPos, Engine.ViewportWidth / 8, Engine.ViewportWidth / 8);
                // The asset path is built from the member's Name, so each member needs a matching
                // "Portraits/menu<Name>Portrait" asset.
                portraitTexture = Content.Load<Texture2D>("Portraits/menu" + entry.Value.Name + "Portrait");
                Game1.spriteBatch.Draw(portraitTexture, window, Color.White);

                if (entry.Value.HP <= 0)
                {
                    // A knocked-out member gets a yellow label at mid-width on the portrait's row.
                    Game1.spriteBatch.DrawString(spriteFont, "*KNOCKED OUT*", new Vector2(GameMenuScreen.width / 2, eachPos), Color.Yellow);
                }

                eachPos += lineSpacing;
            }
            menu.Draw(Game1.spriteBatch, lineSpacing, menu.Highlight);
        }

        /// <summary>
        /// True when the member on the selected row has HP above 0; the member is found from the
        /// row's first line, as elsewhere.
        /// </summary>
        private bool playerAlive()
        {
            if (gameRef.gameInfo.Party[menuItems[menu.SelectedIndex].Split('\n')[0]].HP <= 0)
                return false;
            else
                return true;
        }
    }
}
