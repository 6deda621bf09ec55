using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using test.GameComponents;
using test.GameScreens;
using test.GameInformation;
using test.TileEngine;

namespace test.MenuScreens
{
    /// <summary>
    /// The equipment slots of the member chosen in the character menu. Choosing a slot opens the
    /// equip list, which reads the slot from these entries.
    /// </summary>
    public class CharEquipMenuScreen : MenuScreen
    {
        protected MenuComponent menu;
        protected List<string> menuItems;
        protected SpriteFont spriteFont;

        private Vector2 menuPosition;
        private Texture2D borderTexture;
        private Rectangle itemWindow;
        private Game1 gameRef;

        public CharEquipMenuScreen(ContentManager Content, Game1 gameRef)
        {
            menuPosition = new Vector2(0, 0);
            menuItems = new List<string>();
            spriteFont = Content.Load<SpriteFont>(@"Fonts\dialogueFont");
            menu = new MenuComponent(spriteFont, 7);
            borderTexture = Content.Load<Texture2D>(@"Backgrounds\portrait");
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
            // Kept on, so the chosen slot stays marked while the equip list is open.
            menu.Highlight = true;
            // Above the equipment status the equip list draws at y = 250.
            menuPosition.X = 100;
            menuPosition.Y = (int)(Engine.ViewportHeight * 0.1);
            menu.SetMenuItems(menuItems);
            menu.SetPosition(menuPosition);
        }

        public override void UpdateMenu()
        {
            // Rebuilt every frame, even while closed: the equip list reads the selected slot
            // every frame, and an equip changes the names shown here.
            menuItems.Clear();
            Player player = gameRef.gameInfo.Party[GameMenuScreen.characterMenuScreen.MenuItems[GameMenuScreen.characterMenuScreen.Menu.SelectedIndex].Split('\n')[0]];
            menuItems.Add("Weapon: " + player.EquipDict["Weapon"]);
            menuItems.Add("Armor: " + player.EquipDict["Armor"]);
            menuItems.Add("Accessory: " + player.EquipDict["Accessory"]);
            menu.SetMenuItems(menuItems);

            if (menu.HasFocus && !GameMenuScreen.screenFader.IsFadeOut && !GameMenuScreen.screenFader.IsFadeIn)
            {
                if (InputManager.KeyReleased(Keys.Enter) ||
                    InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.A))
                {
                    Game1.audioManager.PlaySelectSound();
                    GameMenuScreen.menuStatus = GameMenuScreen.MenuType.Equip;
                }
                else if (InputManager.KeyReleased(Keys.G) ||
                    InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.B))
                {
                    // Back to choosing a member for the Equip choice (main-menu index 3).
                    Game1.audioManager.PlayBackSound();
                    GameMenuScreen.screenFader.IsFadeOut = true;
                    GameMenuScreen.menuStatus = GameMenuScreen.MenuType.Character;
                    GameMenuScreen.prevStatus = GameMenuScreen.MenuType.Main;
                    GameMenuScreen.prevIndex = 3;
                    menu.SelectedIndex = 0;
                }
            }
        }

        public override void DrawMenu()
        {
            // Covers the character and main menus drawn before it; the equip list draws on top.
            Game1.spriteBatch.Draw(borderTexture, itemWindow, Color.White);
            menu.Draw(Game1.spriteBatch, spriteFont.LineSpacing, menu.Highlight);
        }
    }
}
