/*
 * Lists the skills the battling party member can use and turns a confirmed choice into the
 * targeting step of the battle. UpdateMenu rebuilds the entries on every call from the player
 * whose sprite holds the current team turn. It also refreshes the selected skill's description,
 * and on confirm it sets the character menu's target side and switches BattleScreen's menu state.
 * DrawMenu draws only when the latest UpdateMenu found the menu focused.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using test.GameComponents;
using test.GameScreens;
using test.TileEngine;
using test.GameInformation;


namespace test.MenuScreens
{
    public class BattleSkillMenuScreen : MenuScreen
    {
        protected ItemMenuComponent menu;
        protected List<string> menuItems;
        protected SpriteFont spriteFont;
        private Texture2D borderTexture;
        private Texture2D windowTexture;
        private Vector2 menuPosition;
        private Rectangle itemWindow;
        private bool updateRan;
        private string itemDescription = "";
        private Game1 gameRef;

        #region Constructors
        public BattleSkillMenuScreen(ContentManager Content, Game1 gameRef)
            : base()
        {
            this.menuPosition = new Vector2(0.0f, 0.0f);
            this.menuItems = new List<string>();
            this.spriteFont = Content.Load<SpriteFont>(@"Fonts\dialogueFont");
            this.menu = new ItemMenuComponent(spriteFont, 2, 12, 2, "BattleUsable");
            borderTexture = Content.Load<Texture2D>(@"Backgrounds\descBG");
            // A 1x1 opaque black texture, stretched over itemWindow in DrawMenu to blank the whole
            // screen behind the menu.
            windowTexture = new Texture2D(gameRef.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            windowTexture.SetData(new[] { new Color(0, 0, 0, 255) });
            itemWindow = new Rectangle(0, 0, Engine.ViewportWidth, Engine.ViewportHeight);
            UpdateRan = false;
            this.gameRef = gameRef;

        }
        #endregion

        #region Menu Methods
        public override MenuComponent Menu
        {
            get { return menu; }
        }

        public override List<string> MenuItems
        {
            get { return menuItems; }
        }

        public bool UpdateRan
        {
            get { return this.updateRan; }
            set { this.updateRan = value; }
        }

        public override void LoadMenu()
        {
            menu.Highlight = true;
            // Both values use integer division on the viewport width, so an 800-pixel width places
            // the menu at (133, 40).
            menuPosition.X = Engine.ViewportWidth / 6;
            menuPosition.Y = Engine.ViewportWidth / 20;
            this.itemDescription = "";
            menu.SetMenuItems(menuItems);
            menu.SetPosition(menuPosition);
        }
        public override void UpdateMenu()
        {
            // Rebuilt from scratch on each call so the labels track the player's current HP.
            this.menuItems.Clear();
            Player myPlayer = gameRef.gameInfo.Party[BattleScreen.teamSprites[BattleScreen.CurrentTeamTurn].SpriteName];
            foreach (Skill skill in myPlayer.SkillList)
            {
                if (myPlayer.SkillActivated(skill) && skill.Type.Equals("Skill"))
                {
                    // Entries are name^cost HP^flag, and the name before the first '^' is the
                    // skillDict key used below. A skill costing 5 with the player at 5 HP gets no
                    // Usable flag, since using it needs HP above the cost.
                    if(myPlayer.HP <= skill.Cost)
                        this.menuItems.Add(skill.Name + "^" + skill.Cost + " HP^");
                    else
                        this.menuItems.Add(skill.Name + "^" + skill.Cost + " HP^Usable");
                }
            }
            menu.SetMenuItems(menuItems);
            // The description follows the highlighted entry, looked up by the name part of its
            // label.
            if (myPlayer.ActivatedSkillExists)
                this.itemDescription = GamePlayScreen.skillDict[this.MenuItems[menu.SelectedIndex].Split('^')[0]].Desc;
            else this.itemDescription = "";
            if (menu.HasFocus)
            {
                // Set only while focused, so DrawMenu hides this menu as soon as focus moves away.
                this.UpdateRan = true;
                if (InputManager.KeyReleased(Keys.Enter) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(
    LogicalGamerIndex.One), Buttons.Start))
                {
                    // With no entries, confirm does nothing, not even the buzz sound.
                    if (menuItems.Count != 0)
                    {
                        // This is the same rule as the Usable flag: HP must exceed the cost,
                        // otherwise the buzz sound plays and the menu stays.
                        if (myPlayer.HP > GamePlayScreen.skillDict[this.MenuItems[menu.SelectedIndex].Split('^')[0]].Cost)
                        {
                            // Offensive skills clear TargetingTeam and the others set it, which
                            // tells the character menu which side to pick from.
                            if (GamePlayScreen.skillDict[this.MenuItems[menu.SelectedIndex].Split('^')[0]].Offensive)
                                BattleScreen.chooseMenuScreen.TargetingTeam = false;
                            else
                                BattleScreen.chooseMenuScreen.TargetingTeam = true;
                            Game1.audioManager.PlaySelectSound();
                            // Moves on to character selection and records Skill as the prior menu
                            // state.
                            BattleScreen.MenuStatus = BattleScreen.MenuType.Character;
                            BattleScreen.PrevStatus = BattleScreen.MenuType.Skill;
                        }
                        else Game1.audioManager.PlayBuzzSound();
                    }

                }
                else if (InputManager.KeyReleased(Keys.G) || InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(
    LogicalGamerIndex.One), Buttons.Back))
                {
                    // G or Back returns to the action menu without choosing a skill.
                    BattleScreen.MenuStatus = BattleScreen.MenuType.Action;
                }
            }
            else this.UpdateRan = false;
            myPlayer = null;
        }

        public override void DrawMenu()
        {
            if (UpdateRan)
            {
                // Order matters: the black fill comes first, then the border art, then the
                // description, then the entries, each drawn over the last.
                Game1.spriteBatch.Draw(windowTexture, itemWindow, Color.White);
                Game1.spriteBatch.Draw(borderTexture, itemWindow, Color.White);
                Game1.spriteBatch.DrawString(spriteFont, itemDescription,
                    ItemMenuComponent.descVector, Color.White);
                menu.Draw(Game1.spriteBatch, spriteFont.LineSpacing, menu.Highlight);
            }
        }
        #endregion
    }
}
