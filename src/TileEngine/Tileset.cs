using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace test.TileEngine
{
    /// <summary>
    /// A tile sheet cut into TilesWide by TilesHigh tiles. Tile index n (1-based, 0 being no tile)
    /// is SourceRectangles[n - 1], counted row by row from the top left.
    /// </summary>
    public class Tileset
    {
        private Texture2D texture;
        private int tilesWide, tilesHigh;
        private int tileWidth, tileHeight;
        private Rectangle[] sourceRectangles;

        public Tileset(Texture2D texture, int tilesWide, int tilesHigh, int tileWidth, int tileHeight)
        {
            this.texture = texture;
            this.tilesWide = tilesWide;
            this.tilesHigh = tilesHigh;
            this.tileWidth = tileWidth;
            this.tileHeight = tileHeight;
            CreateRectangles();
        }

        public Texture2D Texture
        {
            get { return texture; }
        }

        /// <summary>
        /// The same sheet as Texture; a map switch puts the new map's sheet in through this.
        /// </summary>
        public Texture2D TileSetTexture
        {
            get { return texture; }
            set { texture = value; }
        }

        /// <summary>
        /// Setting it cuts the sheet again.
        /// </summary>
        public int TilesWide
        {
            get { return tilesWide; }
            set
            {
                tilesWide = value;
                CreateRectangles();
            }
        }

        /// <summary>
        /// Setting it cuts the sheet again.
        /// </summary>
        public int TilesHigh
        {
            get { return tilesHigh; }
            set
            {
                tilesHigh = value;
                CreateRectangles();
            }
        }

        public int TileWidth
        {
            get { return tileWidth; }
        }

        public int TileHeight
        {
            get { return tileHeight; }
        }

        public Rectangle[] SourceRectangles
        {
            get { return sourceRectangles; }
        }

        private void CreateRectangles()
        {
            sourceRectangles = new Rectangle[tilesWide * tilesHigh];
            for (int y = 0; y < tilesHigh; y++)
            {
                for (int x = 0; x < tilesWide; x++)
                {
                    sourceRectangles[y * tilesWide + x] = new Rectangle(x * tileWidth, y * tileHeight, tileWidth, tileHeight);
                }
            }
        }
    }
}
