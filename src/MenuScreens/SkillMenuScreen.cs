/*
 * Field-menu list of one party member's skills. While the menu has focus and prevStatus is
 * Character, each update rebuilds the rows for the member selected in the character menu. Only
 * activated skills of type "Skill" are listed, and a row is marked "Usable" when HP is above the
 * cost and the skill isn't battle-only. Confirming a usable row stores its name in SelectedSkill
 * and hands off to the character menu with prevStatus Skill, where the target is chosen and the HP
 * cost is applied. Cancel returns to the roster as though the Main-menu Skill entry (index 2) had
 * just been chosen.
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
    public class SkillMenuScreen : MenuScreen
    {
        protected ItemMenuComponent menu;
        protected List<string> menuItems;
        protected SpriteFont spriteFont;

        private Texture2D borderTexture;

        private Vector2 menuPosition;
        private Rectangle itemWindow;
        private Game1 gameRef;

        private string selectedSkill;
        string itemDescription = "";

        public SkillMenuScreen(ContentManager Content, Game1 gameRef)
        {
            menuPosition = new Vector2(0, 0);
            menuItems = new List<string>();

            spriteFont = Content.Load<SpriteFont>("Fonts/dialogueFont");
            menu = new ItemMenuComponent(spriteFont, 2, 12, 2, "MenuUsable");
            borderTexture = Content.Load<Texture2D>("Backgrounds/descBG");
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

        public string SelectedSkill { get => selectedSkill; set => selectedSkill = value; }

        public override void LoadMenu()
        {
            menu.Highlight = true;

            menuPosition.X = Engine.ViewportWidth / 6;
            menuPosition.Y = Engine.ViewportWidth / 20;

            // The description starts empty until an update fills it from the selected row.
            itemDescription = "";

            menu.SetMenuItems(menuItems);
            menu.SetPosition(menuPosition);
        }

        public override void UpdateMenu()
        {
            // Rows are rebuilt only when coming from the character menu. After a confirm sets
            // prevStatus to Skill, the last list and description stay as they are.
            if (menu.HasFocus && GameMenuScreen.prevStatus == GameMenuScreen.MenuType.Character)
            {
                menuItems.Clear();
                // The member is found from the roster's selected row, using the text before its
                // first '\n' as the Party key.
                Player player = gameRef.gameInfo.Party[GameMenuScreen.characterMenuScreen.MenuItems[GameMenuScreen.characterMenuScreen.Menu.SelectedIndex].Split('\n')[0]];

                foreach (Skill skill in player.SkillList)
                {
                    if (player.SkillActivated(skill) && skill.Type.Equals("Skill"))
                    {
                        // A skill is usable only if it leaves HP above 0: with HP 5, a cost of 5
                        // is not usable, matching the roster's rule that HP minus cost must be at
                        // least 1.
                        if (player.HP <= skill.Cost || skill.BattleOnly)
                        {
                            // The trailing caret keeps an empty third field, so Split('^')[2] in
                            // the confirm handler still finds an element.
                            menuItems.Add(skill.Name + "^" + skill.Cost + " HP^");
                        }
                        else
                        {
                            menuItems.Add(skill.Name + "^" + skill.Cost + " HP^Usable");
                        }
                    }
                }

                // The description is found by the selected row's name field and only looked up
                // when an activated skill exists.
                if (player.ActivatedSkillExists)
                    itemDescription = GamePlayScreen.skillDict[MenuItems[menu.SelectedIndex].Split('^')[0]].Desc;
                else
                    itemDescription = "";

                menu.SetMenuItems(menuItems);
            }

            if (menu.HasFocus && !GameMenuScreen.screenFader.IsFadeOut && !GameMenuScreen.screenFader.IsFadeIn)
            {
                if (InputManager.KeyReleased(Keys.Enter) ||
                    InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.A))
                {
                    // With no rows, confirm is ignored.
                    if (menuItems.Count != 0)
                    {
                        if (menuItems[menu.SelectedIndex].Split('^')[2].Equals("Usable"))
                        {
                            GameMenuScreen.screenFader.IsFadeOut = true;
                            GameMenuScreen.menuStatus = GameMenuScreen.MenuType.Character;
                            GameMenuScreen.prevStatus = GameMenuScreen.MenuType.Skill;
                            // Target selection starts at the first party member, and SelectedSkill
                            // is what the roster reads to look the skill up in skillDict.
                            GameMenuScreen.characterMenuScreen.Menu.SelectedIndex = 0;
                            SelectedSkill = menuItems[menu.SelectedIndex].Split('^')[0];
                            Game1.audioManager.PlaySelectSound();
                        }
                        else
                            Game1.audioManager.PlayBuzzSound();
                    }
                }
                else if (InputManager.KeyReleased(Keys.G) ||
                InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.B))
                {
                    GameMenuScreen.screenFader.IsFadeOut = true;
                    GameMenuScreen.menuStatus = GameMenuScreen.MenuType.Character;
                    GameMenuScreen.prevStatus = GameMenuScreen.MenuType.Main;
                    // Setting prevIndex to 2 makes the roster's confirm open this skill menu
                    // again.
                    GameMenuScreen.prevIndex = 2;
                    // The cursor resets so the next visit starts at the top.
                    menu.SelectedIndex = 0;
                }
            }
        }

        public override void DrawMenu()
        {
            // The border goes down first, then the description, with the skill rows drawn on top.
            Game1.spriteBatch.Draw(borderTexture, itemWindow, Color.White);
            Game1.spriteBatch.DrawString(spriteFont, itemDescription, ItemMenuComponent.descVector, Color.White);
            menu.Draw(Game1.spriteBatch, spriteFont.LineSpacing, menu.Highlight);
        }
    }
}
