/*
 * Holds a map's tilesets and layers and draws only the tiles that the camera can see. Map width
 * and height in tiles are static, so every TileMap shares them and the latest constructor or
 * ChangeDimensions call sets them, and the pixel sizes are derived from these. Draw paints every
 * layer in list order. DrawLayer paints one layer, skipping some blocking tiles depending on the
 * player's position, and marks flagged tiles with an X.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using test.SpriteClasses;
using test.GameComponents;
using test.GameScreens;
namespace test.TileEngine
{
    public class TileMap
    {
        List<Tileset> tilesets;
        List<MapLayer> mapLayers;
        static int mapWidth, mapHeight;
        /// <summary>
        /// Reused for every tile drawn instead of creating a value per tile; destination keeps the
        /// tile size and only its X and Y change.
        /// </summary>
        Tile tile;
        Rectangle destination;
        GamePlayScreen gamePlayScreen;

        public static int WidthInPixels
        {
            get { return mapWidth * Engine.TileWidth; }
        }

        public static int HeightInPixels
        {
            get { return mapHeight * Engine.TileHeight; }
        }

        public static void ChangeDimensions(int dim)
        {
            mapWidth = dim;
            mapHeight = dim;
        }

        public TileMap(List<Tileset> tilesets, List<MapLayer> layers, GamePlayScreen gamePlayScreen)
        {
            // Dimensions come from the first layer only, so layers must hold at least one entry.
            mapWidth = layers[0].Width;
            mapHeight = layers[0].Height;
            this.tilesets = tilesets;
            this.mapLayers = layers;
            this.gamePlayScreen = gamePlayScreen;
            destination = new Rectangle(0, 0, Engine.TileWidth, Engine.TileHeight);
        }

	    internal void AddLayer(MapLayer layer)
        {
            mapLayers.Add(layer);
        }

        public List<MapLayer> getLayerList
        {
            get { return mapLayers; }
        }

        public List<Tileset> getTilesetList
        {
            get { return tilesets; }
        }

        public void Draw(SpriteBatch spriteBatch)
        {

            int y, x;
            foreach (MapLayer layer in mapLayers)
            {
                // Visible rows run from the camera's row up to the clamped bottom edge divided by
                // tile height. With 32-pixel tiles, camera Y 100, a 600-pixel viewport and a
                // 1000-pixel map, y starts at 3 and continues while y < 700 / 32 = 21.875, so rows
                // 3 to 21 are drawn.
                for (y = (int)Session.Camera.Position.Y / Engine.TileHeight;
                    y < MathHelper.Clamp(Session.Camera.Position.Y + Engine.ViewportHeight, 0, HeightInPixels) / Engine.TileHeight;
                    ++y)
                {
                    // Screen Y is the row's world top minus the camera, so row 3 in that example
                    // lands at 96 - 100 = -4, partly above the screen.
                    destination.Y = (int)(y * Engine.TileHeight - Session.Camera.Position.Y);

                    for (x = (int)Session.Camera.Position.X / Engine.TileWidth;
                        x < MathHelper.Clamp(Session.Camera.Position.X + Engine.ViewportWidth, 0, WidthInPixels) / Engine.TileWidth;
                        ++x)
                    {
                        tile = layer.GetTile(x, y);
                        destination.X = (int)(x * Engine.TileWidth - Session.Camera.Position.X);
                        // TileIndex 0 means an empty cell; other values are one-based, hence the -
                        // 1 into SourceRectangles.
                        if (tile.TileIndex != 0)
                            spriteBatch.Draw(
                                tilesets[tile.Tileset].Texture,                         // texture
                                destination,                                            // destination
                                tilesets[tile.Tileset].SourceRectangles[tile.TileIndex - 1],   // source rectangle
                                Color.White,                                            // tint
                                0f,                                                     // rotation
                                Vector2.Zero,                                           // origin
                                SpriteEffects.None,                                     // effects
                                0f);                                                    // layer depth
                    }
                }
            }
            
        }

        public void DrawLayer(SpriteBatch spriteBatch, int index, AnimatedSprite playerSprite)
        {
            for (int y = (int)Session.Camera.Position.Y / Engine.TileHeight;
                y < MathHelper.Clamp(Session.Camera.Position.Y + Engine.ViewportHeight, 0, HeightInPixels) / Engine.TileHeight;
                ++y)
            {
                destination.Y = (int)(y * Engine.TileHeight - Session.Camera.Position.Y);

                for (int x = (int)Session.Camera.Position.X / Engine.TileWidth;
                    x < MathHelper.Clamp(Session.Camera.Position.X + Engine.ViewportWidth, 0, WidthInPixels) / Engine.TileWidth;
                    ++x)
                {
                    tile = mapLayers[index].GetTile(x, y);
                    destination.X = (int)(x * Engine.TileWidth - Session.Camera.Position.X);
                    if (tile.TileIndex != 0)
                        if (index == MapLayer.BASE_LAYER || tile.TileType == Tile.CollisionType.Passable ||
                            (index != MapLayer.BASE_LAYER && (destination.Y > playerSprite.Position.Y)))

                            spriteBatch.Draw(
                                tilesets[tile.Tileset].Texture,                         // texture
                                destination,                                            // destination
                                tilesets[tile.Tileset].SourceRectangles[tile.TileIndex - 1],   // source rectangle
                                Color.White);                                           // tint
                    // The marker is drawn in aqua at the tile's top-left even on empty cells,
                    // because this check sits outside the TileIndex test.
                    if (tile.Marked == true)
                    {
                        spriteBatch.DrawString(GamePlayScreen.spriteFont, "X", new Vector2(destination.X, destination.Y), Color.Aqua);
                    }
                }
            }
        }
    }
}
