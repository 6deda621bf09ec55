using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using test.TileEngine;

namespace test.GameComponents
{
    /// <summary>
    /// A scrolling grid of entries, filled row by row. Each entry is fields joined by '^': the
    /// name, the fields to show beside it, and last a type field that is not shown ("name^amount^
    /// type", "name^cost MP^Usable", "name^price G^null", "name^amount^price G^null").
    /// </summary>
    public class ItemMenuComponent : MenuComponent
    {
        private const int PADDING = 20;
        private const string EMPTY_TEXT = "Empty";

        /// <summary>
        /// Where the screens draw the description of the selected entry.
        /// </summary>
        public static Vector2 descVector;

        private int rows;
        private int columns;
        private int columnWidth;
        /// <summary>
        /// The first visible row.
        /// </summary>
        private int offset;
        /// <summary>
        /// Entries whose type field is neither this nor "Usable" are greyed; "" greys nothing.
        /// </summary>
        private string usableType;

        public ItemMenuComponent(SpriteFont spriteFont, int menuStatus, int rows, int columns, string usableType)
            : base(spriteFont, menuStatus)
        {
            this.rows = rows;
            this.columns = columns;
            this.usableType = usableType;
            columnWidth = (int)(Engine.ViewportWidth * 0.35);
            descVector = new Vector2(Engine.ViewportWidth / 10, (int)(Engine.ViewportHeight * 0.8));
        }

        /// <summary>
        /// Where "Empty" goes when there are no entries: at the list's position when true (a
        /// side panel, such as the equip list), else in the middle of the grid.
        /// </summary>
        public bool ModifiedEmptyVector { get; set; }

        /// <summary>
        /// Scrolls back to the top.
        /// </summary>
        public void resetOffset()
        {
            offset = 0;
        }

        /// <summary>
        /// Scrolls just enough to show the selected entry.
        /// </summary>
        public void updateOffset()
        {
            int selectedRow = selectedIndex / columns;
            if (selectedRow < offset)
                offset = selectedRow;
            else if (selectedRow >= offset + rows)
                offset = selectedRow - rows + 1;
        }

        /// <summary>
        /// Up and Down move a row, Left and Right an entry, stopping at the ends.
        /// </summary>
        public override void Update()
        {
            if (!HasFocus || menuItems.Count == 0)
                return;

            int index = selectedIndex;
            if (Pressed(Keys.Up, Buttons.DPadUp, Buttons.LeftThumbstickUp))
                index -= columns;
            else if (Pressed(Keys.Down, Buttons.DPadDown, Buttons.LeftThumbstickDown))
                index += columns;
            else if (columns > 1 && Pressed(Keys.Left, Buttons.DPadLeft, Buttons.LeftThumbstickLeft))
                index--;
            else if (columns > 1 && Pressed(Keys.Right, Buttons.DPadRight, Buttons.LeftThumbstickRight))
                index++;

            index = MathHelper.Clamp(index, 0, menuItems.Count - 1);
            if (index != selectedIndex)
            {
                selectedIndex = index;
                Game1.audioManager.PlayNavSound();
            }
        }

        public override void Draw(SpriteBatch spriteBatch, int lineSpacing, bool highlight)
        {
            if (menuItems.Count == 0)
            {
                Vector2 emptyPosition = position;
                if (!ModifiedEmptyVector)
                {
                    emptyPosition.X += (columns * columnWidth - spriteFont.MeasureString(EMPTY_TEXT).X) / 2;
                    emptyPosition.Y += (rows - 1) * lineSpacing / 2;
                }
                spriteBatch.DrawString(spriteFont, EMPTY_TEXT, emptyPosition, NormalColor);
                return;
            }

            // The selection may have moved, or the list shrunk, since the last frame.
            updateOffset();

            int last = MathHelper.Min(menuItems.Count, (offset + rows) * columns);
            for (int i = offset * columns; i < last; i++)
            {
                string[] fields = menuItems[i].Split('^');
                float x = position.X + (i % columns) * columnWidth;
                float y = position.Y + (i / columns - offset) * lineSpacing;

                string type = fields[fields.Length - 1];
                bool usable = usableType.Length == 0 || type == usableType || type == "Usable";
                Color color = usable ? NormalColor : Color.Gray;
                if ((highlight || HasFocus) && i == selectedIndex)
                    color = usable ? HiliteColor : HiliteColor * 0.5f;

                spriteBatch.DrawString(spriteFont, fields[0], new Vector2(x, y), color);

                // The shown fields are right-aligned, the last at the column's right edge and
                // each earlier one a quarter column further left.
                for (int k = 1; k < fields.Length - 1; k++)
                {
                    float right = x + columnWidth - PADDING - (fields.Length - 2 - k) * columnWidth / 4;
                    spriteBatch.DrawString(spriteFont, fields[k],
                        new Vector2(right - spriteFont.MeasureString(fields[k]).X, y), color);
                }
            }
        }
    }
}
