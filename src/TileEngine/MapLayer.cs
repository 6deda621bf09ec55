using System;
using System.Linq;

namespace test.TileEngine
{
    /// <summary>
    /// Tiles are stored as map[row, column], so Width is dimension 1 and Height is dimension 0.
    /// </summary>
    public class MapLayer
    {
        public static int BASE_LAYER = 0;
        public static int ENV_LAYER = 1;
        private Tile[,] map;
        /// <summary>
        /// The width of the layer, in tiles
        /// </summary>
        public int Width
        {
            get { return map.GetLength(1); }
        }

        /// <summary>
        /// The height of the layer, in tiles
        /// </summary>
        public int Height
        {
            get { return map.GetLength(0); }
        }

        /// <summary>
        /// Creates a new map layer
        /// </summary>
        /// <param name="map">A pre-generated Tile[,] map to lay on.</param>
        public MapLayer(Tile[,] map)
        {
            // Because the array is cloned, later changes to the caller's array slots do not reach
            // this layer.
            this.map = (Tile[,])(map.Clone());
        }

        public MapLayer(int width, int height)
        {
            map = new Tile[height, width];

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Every tile starts passable, with index, tileset and portal all 0.
                    map[y, x] = new Tile(0, 0, Tile.CollisionType.Passable,0);
                }
            }
        }

        //Gets the tile data at the specified point
        public Tile GetTile(int x, int y)
        {
            return map[y, x];   
        }

        //Sets the tile at specified point to specified tile
        public void SetTile(int x, int y, Tile tile)
        {   
            map[y, x] = tile;   
        }

        public void SetTile(int x, int y, int tileIndex, int tileset, Tile.CollisionType tileType, int portalIndex)
        {
            map[y, x] = new Tile(tileIndex, tileset, tileType, portalIndex);
        }

        //takes in a 1d array and transforms to 2d to create tile map from
        public void SetFromArray(int[] d1map, int[] portaldata, int tileset, int[] passable)
        {
            // Level data is taken as square, with the side equal to the integer square root of the
            // length. A 100-entry array gives 10x10, and entries beyond size*size are ignored.
            int size = (int)Math.Sqrt(d1map.Length);
            int[,] d2map = new int[size,size];
            int[,] portalmap = new int[size,size];

            for(int i = 0; i < Math.Pow(size,2); i++)
            {
                // Entry i goes to [i / size, i % size]; with size 10, entry 23 lands at [2, 3].
                int row = i / size;
                int col = i % size;

                d2map[row, col] = d1map[i];
                portalmap[row, col] = portaldata[i];
            }

            SetFromMap(d2map, portalmap, tileset, passable);
        }

        //takes in the 2d map and sets up the tiles to init-specific tile indices, types, and portals
        public void SetFromMap(int[,] d2map, int[,] portalmap, int tileset, int[] passable)
        {

            for (int y = 0; y < Math.Sqrt(d2map.Length); y++)
            {
                for (int x = 0; x < Math.Sqrt(d2map.Length); x++)
                {
                    // d2map is [row, column], so x runs down the rows here and y along them.
                    // passable is indexed by tile index, so every tile index must fall within its
                    // length. A value of 1 makes the tile passable, and anything else makes it
                    // unpassable.
                    if (passable[d2map[x, y]] != 1)
                    {
                        if(portalmap[x,y] == 999)
                        {
                            SetTile(y, x, d2map[x, y], tileset, Tile.CollisionType.Unpassable, 999);
                        }
                        else
                        {
                            SetTile(y, x, d2map[x, y], tileset, Tile.CollisionType.Unpassable, portalmap[x, y]);
                        }
                    }
                    else
                    {
                        if(portalmap[x,y] == 999)
                        {
                            SetTile(y, x, d2map[x, y], tileset, Tile.CollisionType.Passable, 999);
                        }
                        else
                        {
                            SetTile(y, x, d2map[x, y], tileset, Tile.CollisionType.Passable, portalmap[x, y]);

                        }
                        
                    }
                }
            }
        }
    }
}
