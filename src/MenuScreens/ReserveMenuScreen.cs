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
    /// The reserve members, drawn beside the switch menu. Choosing one swaps it with the party
    /// slot chosen in the switch menu; a blank slot takes it into the party.
    /// </summary>
    public class ReserveMenuScreen : MenuScreen
    {
        protected MenuComponent menu;
        protected List<string> menuItems;
        protected SpriteFont spriteFont;

        private Vector2 menuPosition;
        private Game1 gameRef;
        private ContentManager Content;
        private Texture2D portraitTexture;
        private int portraitSize;
        private int lineSpacing;

        public ReserveMenuScreen(ContentManager Content, Game1 gameRef)
        {
            menuPosition = new Vector2(0, 0);
            menuItems = new List<string>();
            spriteFont = Content.Load<SpriteFont>(@"Fonts\charMenuFont");
            menu = new MenuComponent(spriteFont, 9);
            this.Content = Content;
            this.gameRef = gameRef;
            // Smaller rows than the switch menu's, so four reserve members fit the screen.
            portraitSize = Engine.ViewportWidth / 10;
            lineSpacing = (int)(0.2 * Engine.ViewportHeight);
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
            // The selection shows only while this menu has focus.
            menu.Highlight = false;
            menuPosition.X = Engine.ViewportWidth / 2;
            menuPosition.Y = (int)(0.1 * Engine.ViewportHeight);
            menu.SetMenuItems(menuItems);
            menu.SetPosition(new Vector2(menuPosition.X + portraitSize + 20,
                menuPosition.Y + (portraitSize - spriteFont.LineSpacing) / 2));
        }

        public override void UpdateMenu()
        {
            // Rebuilt every frame: the switch menu checks it for an empty reserve.
            ReadReserve();

            if (menu.HasFocus && !GameMenuScreen.screenFader.IsFadeOut && !GameMenuScreen.screenFader.IsFadeIn)
            {
                if (InputManager.KeyReleased(Keys.Enter) ||
                    InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.A))
                {
                    Swap(GameMenuScreen.switchMenuScreen.MenuItems[GameMenuScreen.switchMenuScreen.Menu.SelectedIndex],
                        menuItems[menu.SelectedIndex]);
                    // Read again at once: this frame's drawing looks the names up in the reserve.
                    ReadReserve();
                    Game1.audioManager.PlayPositiveSound();
                    GameMenuScreen.menuStatus = GameMenuScreen.MenuType.Switch;
                    menu.SelectedIndex = 0;
                }
                else if (InputManager.KeyReleased(Keys.G) ||
                    InputManager.ButtonReleased(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), Buttons.B))
                {
                    Game1.audioManager.PlayBackSound();
                    GameMenuScreen.menuStatus = GameMenuScreen.MenuType.Switch;
                    menu.SelectedIndex = 0;
                }
            }
        }

        private void ReadReserve()
        {
            menuItems.Clear();
            foreach (KeyValuePair<string, Player> person in gameRef.gameInfo.Reserve)
            {
                menuItems.Add(person.Key);
            }
            menu.SetMenuItems(menuItems);
        }

        /// <summary>
        /// Moves the reserve member into the party in the leaving member's place, and the leaving
        /// member into the reserve. A blank party slot ("") only adds the reserve member.
        /// </summary>
        private void Swap(string partyKey, string reserveKey)
        {
            Player joining = gameRef.gameInfo.Reserve[reserveKey];
            gameRef.gameInfo.Reserve.Remove(reserveKey);

            // The party is refilled in order, since its order is the menus' and the battle's.
            List<KeyValuePair<string, Player>> members = new List<KeyValuePair<string, Player>>(gameRef.gameInfo.Party);
            gameRef.gameInfo.Party.Clear();
            foreach (KeyValuePair<string, Player> member in members)
            {
                if (member.Key == partyKey)
                {
                    gameRef.gameInfo.Reserve.Add(member.Key, member.Value);
                    gameRef.gameInfo.Party.Add(reserveKey, joining);
                }
                else
                    gameRef.gameInfo.Party.Add(member.Key, member.Value);
            }
            if (partyKey.Length == 0)
                gameRef.gameInfo.Party.Add(reserveKey, joining);
        }

        public override void DrawMenu()
        {
            int heightOffset = (int)menuPosition.Y;
            for (int i = 0; i < menuItems.Count; i++)
            {
                // Portraits are named after the character, as in the switch menu.
                portraitTexture = Content.Load<Texture2D>("Portraits\\menu" + gameRef.gameInfo.Reserve[menuItems[i]].Name + "Portrait");
                Rectangle dest = new Rectangle((int)menuPosition.X, heightOffset, portraitSize, portraitSize);
                Game1.spriteBatch.Draw(portraitTexture, dest, Color.White);
                if (menu.HasFocus && i == menu.SelectedIndex)
                {
                    Game1.spriteBatch.Draw(Game1.pointerTexture, new Vector2(dest.X - 30, dest.Y), Color.White);
                }
                heightOffset += lineSpacing;
            }
            menu.Draw(Game1.spriteBatch, lineSpacing, menu.Highlight);
        }
    }
}
