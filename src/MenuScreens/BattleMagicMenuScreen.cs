/*
 * Builds and runs the in-battle magic list for the party member whose turn BattleScreen reports.
 * UpdateMenu rebuilds the list on every call from that player's activated skills of type "Magic".
 * It encodes each skill as name, cost and an optional "Usable" marker joined by '^', then looks up
 * the selected name in GamePlayScreen.skillDict for the description and the cost check. Confirming
 * an affordable spell sets chooseMenuScreen's targeting from the skill's Offensive flag and hands
 * control to the Character menu, while G or B returns to the Action menu. DrawMenu draws nothing
 * unless the latest UpdateMenu ran with focus, which it records in UpdateRan.
 */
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
    /// This is the menu for magic in the battle context
    /// </summary>
    public class BattleMagicMenuScreen : MenuScreen
    {
        /// <summary>
        /// Kept as ItemMenuComponent so its own members are reachable here; the Menu property hands
        /// it out as the base MenuComponent.
        /// </summary>
        protected ItemMenuComponent menu;           // Self-contained Menu component class.
        protected List<string> menuItems;       // The items in the menu.
        protected SpriteFont spriteFont;        // SpriteFont associated with the menu.

        private Texture2D borderTexture;
        private Texture2D windowTexture;
        /// <summary>
        /// Shown at ItemMenuComponent.descVector; set to empty when the player has no activated
        /// magic.
        /// </summary>
        private string itemDescription = "";
        private Vector2 menuPosition;
        /// <summary>
        /// Covers the whole viewport, and both the black fill and the border texture are stretched
        /// over it.
        /// </summary>
        private Rectangle itemWindow;
        private Game1 gameRef;
        /// <summary>
        /// True only while the latest UpdateMenu found the menu focused, and DrawMenu checks it
        /// before drawing anything.
        /// </summary>
        bool updateRan;

        public BattleMagicMenuScreen(ContentManager Content, Game1 gameRef)
        {
            menuPosition = new Vector2(0, 0);
            menuItems = new List<string>();
            spriteFont = Content.Load<SpriteFont>(@"Fonts\dialogueFont");
            menu = new ItemMenuComponent(spriteFont, 1, 12, 2, "BattleUsable");
            borderTexture = Content.Load<Texture2D>(@"Backgrounds\descBG");
            // A 1x1 texture filled with opaque black, so stretching it over itemWindow gives a
            // solid backdrop behind the border art.
            windowTexture = new Texture2D(gameRef.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            windowTexture.SetData(new Color[] { new Color(0, 0, 0, 255) });
            // The viewport size is read once here, so a later change of viewport size does not
            // resize this window.
            itemWindow = new Rectangle(0, 0, TileEngine.Engine.ViewportWidth, TileEngine.Engine.ViewportHeight);


            // Starts false so that nothing is drawn before the first focused UpdateMenu.
            UpdateRan = false;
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
        public bool UpdateRan
        {
            get => updateRan;
            set => updateRan = value;
        }

        /// <summary>
        /// Load the menu.
        /// </summary>
        public override void LoadMenu()
        {
            menu.Highlight = true;
            
            // Both coordinates come from the viewport width; a width of 1200 puts the menu at
            // (200, 60).
            menuPosition.X =  TileEngine.Engine.ViewportWidth / 6;
            menuPosition.Y =  TileEngine.Engine.ViewportWidth / 20;
            itemDescription = "";
            // The list may still hold an earlier turn's entries at this point, because UpdateMenu
            // is what rebuilds it.
            menu.SetMenuItems(menuItems);
            menu.SetPosition(menuPosition);
        }
        /// <summary>
        /// Update the items on the menu based on which character is up, and have the open inventory menu work properly
        /// </summary>
        public override void UpdateMenu()
        {
            // Cleared on every update so that MP changes and turn changes show at once.
            menuItems.Clear();

            //Get the player we're referring to
            Player player = gameRef.gameInfo.Party[BattleScreen.teamSprites[BattleScreen.CurrentTeamTurn].SpriteName];

            foreach(Skill s in player.SkillList)
            {
                if(player.SkillActivated(s) && s.Type.Equals("Magic"))
                {
                    if(player.MP < s.Cost)
                    {
                        // The cost check and the description lookup take the text before the first
                        // '^' as the skill name. For example, a cost-5 skill "Fire" gives "Fire^5
                        // MP^" at 3 MP and "Fire^5 MP^Usable" at 8 MP.
                        menuItems.Add(s.Name + "^" + s.Cost + " MP^");
                    }
                    else
                    {
                        menuItems.Add(s.Name + "^" + s.Cost + " MP^Usable");
                    }
                }
            }

            // Pushed to the component before the description lookup below, so that SelectedIndex
            // indexes the fresh list.
            menu.SetMenuItems(menuItems);

            //Set the description if a magic exists
            if(player.ActivatedMagicExists)
                itemDescription = GamePlayScreen.skillDict[MenuItems[menu.SelectedIndex].Split('^')[0]].Desc;
            else
                itemDescription = "";
            
            //Deal with input
            if (menu.HasFocus)
            {
                // Set before input is read, so the menu draws on any focused frame, whether or not
                // a key was pressed.
                UpdateRan = true;
                if (GameComponents.InputManager.KeyReleased(Keys.Enter) ||
                    GameComponents.InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.A))
                {
                    // With no magic entries, pressing confirm does nothing and plays no sound.
                    if(menuItems.Count != 0)
                    {
                        // MP is checked again against skillDict's cost rather than by reading the
                        // "Usable" text.
                        if (player.MP >= GamePlayScreen.skillDict[MenuItems[menu.SelectedIndex].Split('^')[0]].Cost)
                        {
                            //Allow their magic to be usable, targeting enemies or the team
                            if (GamePlayScreen.skillDict[MenuItems[menu.SelectedIndex].Split('^')[0]].Offensive)
                                BattleScreen.chooseMenuScreen.TargetingTeam = false;
                            else
                                BattleScreen.chooseMenuScreen.TargetingTeam = true;
                            Game1.audioManager.PlaySelectSound();

                            // Moves battle input to target selection, and PrevStatus records that
                            // the choice came from the Magic menu.
                            BattleScreen.MenuStatus = BattleScreen.MenuType.Character;
                            BattleScreen.PrevStatus = BattleScreen.MenuType.Magic;
                        }
                        else
                        {
                            // The player lacks the MP, so the menu stays where it is.
                            Game1.audioManager.PlayBuzzSound();
                        }
                    }
                    
                }
                else if (GameComponents.InputManager.KeyReleased(Keys.G) ||
                         GameComponents.InputManager.ButtonReleased(GameScreens.LogicalGamer.GetPlayerIndex(GameScreens.LogicalGamerIndex.One), Buttons.B))
                {
                    // G or B backs out to the Action menu without a sound.
                    BattleScreen.MenuStatus = BattleScreen.MenuType.Action;
                }
            }
            else
                UpdateRan = false;

            player = null;
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void DrawMenu()
        {
            if(UpdateRan)
            {
                Game1.spriteBatch.Draw(windowTexture, itemWindow, Color.White);
                // Drawn after the black fill so the border art lies on top of it.
                Game1.spriteBatch.Draw(borderTexture, itemWindow, Color.White);
                Game1.spriteBatch.DrawString(spriteFont, itemDescription, ItemMenuComponent.descVector, Color.White);
                // Drawn last so the entries appear over the window and the description.
                menu.Draw(Game1.spriteBatch, spriteFont.LineSpacing, menu.Highlight);
            }
        }
    }
}
