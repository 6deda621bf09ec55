/*
 * Hosts the in-game menu: ten submenu screens are built in LoadContent, and their MenuComponents
 * are collected so that Update can give focus to the current one. The static menuStatus picks that
 * component by comparing each component's MenuStatus with the enum's integer value. It also
 * decides which screens Draw paints and in what order. The screens, status, manager, fader and
 * sizes are static, so every instance shares them and they are replaced whenever a GameMenuScreen
 * is built or loaded. Update and Draw need LoadContent to have run first, because menuScreens and
 * the screen fields are created there.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using test.TileEngine;
using test.MenuScreens;
using test.GameComponents;

namespace test.GameScreens
{
    public class GameMenuScreen : GameScreen
    {
        /// <summary>
        /// The order of this enum fixes the integers that Update compares: Item is 0, Magic 1,
        /// Skill 2, Equip 3, Status 4, Main 5, Character 6, CharEquip 7, Switch 8 and Reserve 9.
        /// Reordering the values changes the numbers those comparisons see.
        /// </summary>
        public enum MenuType { Item, Magic, Skill, Equip, Status, 
            Main, Character, CharEquip, Switch, Reserve };

        public const int TEXTPADDING = 10;

        public static MainMenuScreen mainMenuScreen;
        public static ItemMenuScreen itemMenuScreen;
        public static CharacterMenuScreen characterMenuScreen;
        public static EquipMenuScreen equipMenuScreen;
        public static CharEquipMenuScreen charEquipMenuScreen;
        public static StatusMenuScreen statusMenuScreen;
        public static MagicMenuScreen magicMenuScreen;
        public static SkillMenuScreen skillMenuScreen;
        public static SwitchMenuScreen switchMenuScreen;
        public static ReserveMenuScreen reserveMenuScreen;
        public static List<MenuScreen> menuScreens;

        private List<MenuComponent> menuComponentList;

        public static ScreenManager manager;
        public static ScreenFader screenFader;
        private Game game;

        public static MenuType menuStatus;
        public static MenuType prevStatus;

        public static int prevIndex;

        /// <summary>
        /// The viewport size is captured once in the constructor, so later viewport changes are not
        /// picked up here.
        /// </summary>
        public static int width;
        public static int height;

        public GameMenuScreen(Game game, ScreenManager screenManager)
            : base(game)
        {
            // Building an instance overwrites the shared statics, so the latest instance's
            // manager, fader and sizes take effect for all code that reads them.
            width = Engine.ViewportWidth;
            height = Engine.ViewportHeight;
            this.game = game;
            Content = Game.Content;
            manager = screenManager;
            menuStatus = MenuType.Main;
            prevStatus = MenuType.Main;
            prevIndex = 0;
            menuComponentList = new List<MenuComponent>();

            screenFader = new ScreenFader(game);
        }

        protected override void LoadContent()
        {
            // Every load replaces the static screen fields, and each screen gets the game's
            // content manager and GameRef.
            mainMenuScreen = new MainMenuScreen(Game.Content, GameRef);
            itemMenuScreen = new ItemMenuScreen(Game.Content, GameRef);
            characterMenuScreen = new CharacterMenuScreen(Game.Content, GameRef);
            equipMenuScreen = new EquipMenuScreen(Game.Content, GameRef);
            charEquipMenuScreen = new CharEquipMenuScreen(Game.Content, GameRef);
            statusMenuScreen = new StatusMenuScreen(Game.Content, GameRef);
            magicMenuScreen = new MagicMenuScreen(Game.Content, GameRef);
            skillMenuScreen = new SkillMenuScreen(Game.Content, GameRef);
            switchMenuScreen = new SwitchMenuScreen(Game.Content, GameRef);
            reserveMenuScreen = new ReserveMenuScreen(Game.Content, GameRef);
            menuScreens = new List<MenuScreen>();

            // This order only sets the order of the UpdateMenu calls and of menuComponentList.
            // Focus is matched by MenuStatus value, so this order need not follow the enum.
            menuScreens.Add(mainMenuScreen);
            menuScreens.Add(itemMenuScreen);
            menuScreens.Add(characterMenuScreen);
            menuScreens.Add(charEquipMenuScreen);
            menuScreens.Add(equipMenuScreen);
            menuScreens.Add(statusMenuScreen);
            menuScreens.Add(magicMenuScreen);
            menuScreens.Add(skillMenuScreen);
            menuScreens.Add(switchMenuScreen);
            menuScreens.Add(reserveMenuScreen);

            screenFader.LoadContent();
            screenFader.TransitionSpeed = 35;

            foreach(MenuScreen menu in menuScreens)
            {
                menuComponentList.Add(menu.Menu);
                menu.LoadMenu();
            }

            base.LoadContent();
        }

        /// <summary>
        /// Returns both status fields to Main, so the next Update focuses the component whose
        /// MenuStatus is 5. prevIndex is left unchanged.
        /// </summary>
        public void InvokeMenu()
        {
            menuStatus = MenuType.Main;
            prevStatus = MenuType.Main;
        }
        
        public override void Update(GameTime gameTime)
        {
            // Only a component whose MenuStatus equals the current enum value gets focus and an
            // Update call. All the others lose focus and are not updated this frame.
            foreach(MenuComponent menu in menuComponentList)
            {
                if (menu.MenuStatus == ((int)menuStatus))
                {
                    menu.HasFocus = true;
                    menu.Update();
                }
                else menu.HasFocus = false;
            }

            // Every screen's UpdateMenu runs each frame after the focus pass, whether or not its
            // component has focus.
            foreach(MenuScreen menuScreen in menuScreens)
            {
                menuScreen.UpdateMenu();
            }
            
            screenFader.Update();
            
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // While the fader reports fading out, no submenu is drawn and only the fader below is
            // painted.
            if (screenFader.IsFadeOut)
            { }
            else
            {
                // Later DrawMenu calls paint over earlier ones, so the last screen in each branch
                // is on top. For Item, the item screen covers the character and main screens. For
                // Main and Character, it is drawn first and ends up underneath. All ten enum
                // values are handled by one of these branches.
                if (menuStatus == MenuType.Item)
                {
                    characterMenuScreen.DrawMenu();
                    mainMenuScreen.DrawMenu();
                    itemMenuScreen.DrawMenu();
                }
                else if (menuStatus == MenuType.Main || menuStatus == MenuType.Character)
                {
                    itemMenuScreen.DrawMenu();

                    characterMenuScreen.DrawMenu();
                    mainMenuScreen.DrawMenu();
                }
                else if (menuStatus == MenuType.Status)
                {
                    characterMenuScreen.DrawMenu();
                    mainMenuScreen.DrawMenu();
                    statusMenuScreen.DrawMenu();
                }
                else if (menuStatus == MenuType.Equip || menuStatus == MenuType.CharEquip)
                {
                    characterMenuScreen.DrawMenu();
                    mainMenuScreen.DrawMenu();
                    charEquipMenuScreen.DrawMenu();
                    equipMenuScreen.DrawMenu();
                }
                else if (menuStatus == MenuType.Magic)
                {
                    characterMenuScreen.DrawMenu();
                    mainMenuScreen.DrawMenu();
                    magicMenuScreen.DrawMenu();
                }
                else if (menuStatus == MenuType.Skill)
                {
                    characterMenuScreen.DrawMenu();
                    mainMenuScreen.DrawMenu();
                    skillMenuScreen.DrawMenu();
                }
                else if (menuStatus == MenuType.Switch || menuStatus == MenuType.Reserve)
                {
                    characterMenuScreen.DrawMenu();
                    mainMenuScreen.DrawMenu();
                    switchMenuScreen.DrawMenu();
                    reserveMenuScreen.DrawMenu();
                }
            }

            // The fader is drawn after the menus so that it lies over them.
            screenFader.Draw();
            base.Draw(gameTime);
        }
    }
}
