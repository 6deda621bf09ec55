/*
 * Holds one map cell: which tile of which tileset to draw, whether it can be walked on, and a
 * portal index. Those four values are fixed by the constructor because their setters are private.
 * Marked starts false and can be changed freely.
 */
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace test.TileEngine
{
    public class Tile
    {
        public enum CollisionType
        {
            Passable,
            Unpassable,

        }
        private int portalIndex;
        private int tileIndex;
        private int tileset;
        private CollisionType tileType;
        private bool marked;

        public bool Marked
        {
            get { return marked; }
            set { marked = value; }
        }
       
        public int TileIndex
        {
            get { return tileIndex; }
            private set { tileIndex = value; }
        }

        public int Tileset
        {
            get { return tileset; }
            private set { tileset = value; }
        }

        public CollisionType TileType
        {
            get { return tileType; }
            private set { tileType = value; }
        }

        public int PortalIndex
        {
            get { return portalIndex; }
            private set { portalIndex = value; }
        }

        /// <summary>
        /// Arguments are stored unchecked, so any int is accepted as the tile, tileset or portal
        /// index.
        /// </summary>
        public Tile(int tileIndex, int tileSet, CollisionType tileType, int portalIndex)
        {
            TileIndex = tileIndex;
            Tileset = tileSet;
            TileType = tileType;
            PortalIndex = portalIndex;
            marked = false;
        }

    }
}
