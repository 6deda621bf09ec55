/*
 * Holds one map's data: flat int arrays for the tile layers, sprite fields, neighbouring maps in
 * NextMap, and Vector2 start points. Clone returns a copy that shares the strings but owns its six
 * arrays, so changing the copy's arrays leaves this map unchanged.
 */
using Microsoft.Xna.Framework;

namespace XMLContentShared
{
    /// <summary>
    /// One map of XMLContent\Maps: its layers, portals, sprites, neighbours and start points.
    /// </summary>
    public class MapData
    {
        public string MapName;
        public string TileSet;
        public int[] BaseLayer;
        public int[] LayerArray;
        public int[] PortalLayer;
        public string SpriteName;
        public string SpriteDirection;
        public string SpriteDialogue;
        public int[] SpritePosition;
        public int[] SpriteRandWalk;
        public int[] SpriteEvent;
        public Vector4 NextMap;
        public Vector2 StartLeft;
        public Vector2 StartRight;
        public Vector2 StartTop;
        public Vector2 StartBottom;
        public Vector2 StartPortal;
        public int AllowScrolling;
        public string BattleMap;
        public string MapMusic;

        /// <summary>
        /// A copy whose arrays can be changed without touching this map.
        /// </summary>
        public MapData Clone()
        {
            // MemberwiseClone shares the arrays, so each one is replaced below; strings are
            // immutable and vectors are copied by value. Any null array throws here.
            MapData copy = (MapData)MemberwiseClone();
            copy.BaseLayer = (int[])BaseLayer.Clone();
            copy.LayerArray = (int[])LayerArray.Clone();
            copy.PortalLayer = (int[])PortalLayer.Clone();
            copy.SpritePosition = (int[])SpritePosition.Clone();
            copy.SpriteRandWalk = (int[])SpriteRandWalk.Clone();
            copy.SpriteEvent = (int[])SpriteEvent.Clone();
            return copy;
        }
    }
}
