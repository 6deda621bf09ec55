using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using test.GameScreens;

namespace test.GameComponents
{
    /// <summary>
    /// A vertical list of strings with one selected entry. The owning screen sets the items every
    /// frame, decides what a confirm press does and draws the list; this class moves the
    /// selection and draws the entries.
    /// </summary>
    public class MenuComponent
    {
        protected SpriteFont spriteFont;
        protected List<string> menuItems;
        protected int selectedIndex;
        protected Vector2 position;
        private int menuStatus;
        private int width;
        private int height;

        /// <summary>
        /// The font may still be null when a screen only uses the component to hold focus.
        /// </summary>
        public MenuComponent(SpriteFont spriteFont, int menuStatus)
        {
            this.spriteFont = spriteFont;
            this.menuStatus = menuStatus;
            menuItems = new List<string>();
            NormalColor = Color.White;
            HiliteColor = Color.Gold;
            // Screens that never set focus (the title and save screens) still get input.
            HasFocus = true;
        }

        /// <summary>
        /// Matched against the owning screen's MenuType, cast to int.
        /// </summary>
        public int MenuStatus
        {
            get { return menuStatus; }
        }

        /// <summary>
        /// Only a focused menu moves its selection; a focused menu also marks its selection when
        /// drawn.
        /// </summary>
        public bool HasFocus { get; set; }

        /// <summary>
        /// Read by the owning screen and passed back to Draw.
        /// </summary>
        public bool Highlight { get; set; }

        public Color NormalColor { get; set; }

        public Color HiliteColor { get; set; }

        public List<string> MenuItems
        {
            get { return menuItems; }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set { selectedIndex = value; }
        }

        public Vector2 Position
        {
            get { return position; }
        }

        /// <summary>
        /// Width of the widest entry, in pixels.
        /// </summary>
        public int Width
        {
            get { return width; }
        }

        /// <summary>
        /// Height of the list drawn at the font's line spacing, in pixels.
        /// </summary>
        public int Height
        {
            get { return height; }
        }

        /// <summary>
        /// The selected entry.
        /// </summary>
        public int getExitValue
        {
            get { return selectedIndex; }
        }

        /// <summary>
        /// Copies the entries; the selection is kept, pulled back inside a shorter list.
        /// </summary>
        public void SetMenuItems(List<string> items)
        {
            menuItems = new List<string>(items);
            if (selectedIndex >= menuItems.Count)
                selectedIndex = MathHelper.Max(menuItems.Count - 1, 0);

            width = 0;
            foreach (string item in menuItems)
                width = MathHelper.Max(width, (int)spriteFont.MeasureString(item).X);
            height = menuItems.Count * spriteFont.LineSpacing;
        }

        public void SetPosition(Vector2 position)
        {
            this.position = position;
        }

        /// <summary>
        /// Up and Down (keys, D-pad or left thumbstick of player one) move the selection,
        /// wrapping at the ends.
        /// </summary>
        public virtual void Update()
        {
            if (!HasFocus || menuItems.Count == 0)
                return;

            int index = selectedIndex;
            if (Pressed(Keys.Up, Buttons.DPadUp, Buttons.LeftThumbstickUp))
                index = (index + menuItems.Count - 1) % menuItems.Count;
            else if (Pressed(Keys.Down, Buttons.DPadDown, Buttons.LeftThumbstickDown))
                index = (index + 1) % menuItems.Count;

            if (index != selectedIndex)
            {
                selectedIndex = index;
                Game1.audioManager.PlayNavSound();
            }
        }

        /// <summary>
        /// Entry i is drawn lineSpacing * i below Position. The selection is drawn in HiliteColor
        /// when highlight is asked for or the menu has focus; an empty selected entry (the title
        /// screen, whose picture carries the words) gets the pointer beside it instead. The stored
        /// hero name "Alan" (the party lists) shows as the name the player chose.
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch, int lineSpacing, bool highlight)
        {
            for (int i = 0; i < menuItems.Count; i++)
            {
                Vector2 itemPosition = new Vector2(position.X, position.Y + i * lineSpacing);
                bool marked = (highlight || HasFocus) && i == selectedIndex;

                spriteBatch.DrawString(spriteFont, menuItems[i].Replace("Alan", GamePlayScreen.HERO_NAME), itemPosition, marked ? HiliteColor : NormalColor);

                if (marked && menuItems[i].Length == 0)
                {
                    Texture2D pointer = Game1.pointerTexture;
                    spriteBatch.Draw(pointer, new Vector2(itemPosition.X - pointer.Width,
                        itemPosition.Y + (lineSpacing - pointer.Height) / 2), Color.White);
                }
            }
        }

        /// <summary>
        /// True when the key or either pad direction of player one went up this frame.
        /// </summary>
        public static bool Pressed(Keys key, Buttons dPad, Buttons thumbstick)
        {
            PlayerIndex playerIndex = LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One);
            return InputManager.KeyReleased(key) || InputManager.ButtonReleased(playerIndex, dPad) ||
                InputManager.ButtonReleased(playerIndex, thumbstick);
        }
    }
}
