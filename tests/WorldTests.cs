using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using test.GameComponents;
using test.GameScreens;
using test.SpriteClasses;
using test.TileEngine;
using Xunit;

namespace test.Tests
{
    /// <summary>
    /// Walking the world (job 5): steps, blocking, the camera, map edges, doors and their stack.
    /// Town (map 0) 50x50 tiles, road (map 1) 40x40, inn (map 2) 20x20; tiles are 32 px, the
    /// player moves 5 px a frame.
    /// </summary>
    public class WorldTests
    {
        static GamePlayScreen Play(GameDriver d) => d.Game1.gamePlayScreen;
        static Vector2 Pos(GameDriver d) => d.Game1.gamePlayScreen.playerSprite.RealPosition;
        static Vector2 Camera => Session.Camera.Position;

        /// <summary>
        /// Holds a key until the condition holds, then lets it go.
        /// </summary>
        internal static IEnumerable<int> Walk(GameDriver d, Keys key, Func<bool> until, int maxFrames = 600)
        {
            d.Send(key, true);
            foreach (int w in d.Until(until, maxFrames)) yield return w;
            d.Send(key, false);
            yield return 3;
        }

        [Fact]
        public void TheCameraFollowsTheWalkAndTheInnDoorLeadsBackToIt()
        {
            GameDriver.Run(d => WalkIntoTheInnAndBack(d));
        }

        static IEnumerable<int> WalkIntoTheInnAndBack(GameDriver d)
        {
            foreach (int w in d.StartNewGame()) yield return w;
            AnimatedSprite player = Play(d).playerSprite;
            Assert.Equal(new Vector2(700, 390), Pos(d));
            Assert.False(player.IsAnimating);

            // Walking right: the player steps and animates, and stays in the middle of the screen
            // because the camera moves with it.
            d.Send(Keys.Right, true);
            yield return 20;
            Assert.True(Pos(d).X > 750);
            Assert.Equal(390, Pos(d).Y);
            Assert.True(player.IsAnimating);
            Assert.Equal(AnimationKey.Right, player.CurrentAnimation);
            Assert.Equal(Pos(d).X - 640, Camera.X);
            Assert.Equal(640, player.Position.X);
            foreach (int w in d.Until(() => Pos(d).X >= 895)) yield return w;
            d.Send(Keys.Right, false);
            yield return 3;
            Assert.False(player.IsAnimating);
            Assert.Equal(900, Pos(d).X);

            // Up onto the inn door (tiles 28-29, row 8): the screen fades and the inn shows with
            // the player at its entrance.
            Vector2 beforeDoor = Pos(d);
            d.Send(Keys.Up, true);
            foreach (int w in d.Until(() =>
            {
                if (!GamePlayScreen.screenFader.IsFadeOut) beforeDoor = Pos(d);
                return GamePlayScreen.screenFader.IsFadeOut;
            })) yield return w;
            d.Send(Keys.Up, false);
            Assert.Equal(0, Play(d).CurrentMapIndex);
            foreach (int w in d.Until(() => Play(d).CurrentMapIndex == 2)) yield return w;
            Assert.Equal(new Vector2(320, 560), Pos(d));
            Assert.Single(GameDriver.Field<Stack<PortalInfo>>(Play(d), "portalStack"));
            foreach (int w in d.Until(() => !GamePlayScreen.screenFader.IsFadeIn)) yield return w;

            // Down onto the inn's door: back in town where the player stood before the door.
            foreach (int w in Walk(d, Keys.Down, () => Play(d).CurrentMapIndex == 0)) yield return w;
            Assert.Equal(beforeDoor, Pos(d));
            // The camera is centred on that place again, inside the town.
            Assert.Equal(new Vector2(Pos(d).X - 640, 0), Camera);
            Assert.Empty(GameDriver.Field<Stack<PortalInfo>>(Play(d), "portalStack"));
        }

        [Fact]
        public void WallsAndNpcsBlockAndTheCameraStopsAtTheMapsEdge()
        {
            GameDriver.Run(d => Blocking(d));
        }

        static IEnumerable<int> Blocking(GameDriver d)
        {
            foreach (int w in d.StartNewGame()) yield return w;

            // The Elder stands at (704,288), right above the start (700,390): the player stops
            // more than 25 px below it, and the camera stops with it.
            foreach (int w in d.Hold(Keys.Up, 40)) yield return w;
            Assert.Equal(new Vector2(700, 315), Pos(d));
            Vector2 camera = Camera;
            foreach (int w in d.Hold(Keys.Up, 10)) yield return w;
            Assert.Equal(new Vector2(700, 315), Pos(d));
            Assert.Equal(camera, Camera);

            // The inn's wall (rows 4-8 from column 24) stops the player walking up at x 800.
            foreach (int w in Walk(d, Keys.Right, () => Pos(d).X >= 795)) yield return w;
            Assert.Equal(800, Pos(d).X);
            foreach (int w in d.Hold(Keys.Up, 40)) yield return w;
            Assert.Equal(new Vector2(800, 260), Pos(d));

            // Down to the bottom wall (row 49): the camera scrolls down until it reaches the map's
            // edge (1600 - 720) and stays there while the player goes on to the wall.
            foreach (int w in d.Hold(Keys.Down, 300)) yield return w;
            Assert.Equal(new Vector2(800, 1535), Pos(d));
            Assert.Equal(880, Camera.Y);
            Assert.Equal(1535 - 880, Play(d).playerSprite.Position.Y);

            // Left along the bottom to the left wall (column 0).
            foreach (int w in d.Hold(Keys.Left, 200)) yield return w;
            Assert.Equal(new Vector2(Pos(d).X, 1535), Pos(d));
            Assert.InRange(Pos(d).X, 32, 36);
            Assert.Equal(new Vector2(0, 880), Camera);

            // A tile set on the map's layer is read back at the same column and row.
            MapLayer layer = GameDriver.Field<TileMap>(Play(d), "map2").getLayerList[MapLayer.BASE_LAYER];
            Tile wall = new Tile(0, 1, Tile.CollisionType.Unpassable, 0);
            layer.SetTile(3, 1, wall);
            Assert.Same(wall, layer.GetTile(3, 1));
        }

        [Fact]
        public void WalkingOffAnEdgeFadesToTheNeighbouringMap()
        {
            GameDriver.Run(d => Edges(d));
        }

        static IEnumerable<int> Edges(GameDriver d)
        {
            foreach (int w in d.StartNewGame()) yield return w;

            // Left from the start along row 13, the town's opening: the camera stops at the left
            // edge, then the player walks off it into the road (map 1) at its right-hand entry.
            d.Send(Keys.Left, true);
            foreach (int w in d.Until(() => Pos(d).X < 300)) yield return w;
            Assert.Equal(0, Camera.X);
            ScreenFader fader = GamePlayScreen.screenFader;
            foreach (int w in d.Until(() => fader.IsFadeOut)) yield return w;
            Vector2 atEdge = Pos(d), entry = new Vector2(1242, 400);
            Assert.InRange(atEdge.X, 0, 4);

            // Left stays held through the fade out and in: the player stands still, and the map
            // switches once, when the screen is black.
            int map = 0, switches = 0, before = fader.TransitionValue;
            for (int i = 0; fader.IsFadeOut || fader.IsFadeIn; i++)
            {
                Assert.True(i < 120, "the fade did not end");
                if (Play(d).CurrentMapIndex != map)
                {
                    switches++;
                    map = Play(d).CurrentMapIndex;
                    Assert.True(before == 255, "the map switched before the screen was black");
                }
                Assert.Equal(map == 0 ? atEdge : entry, Pos(d));
                before = fader.TransitionValue;
                yield return 0;
            }
            Assert.Equal(1, map);
            Assert.Equal(1, switches);
            Assert.Equal(0, fader.TransitionValue);
            yield return 5;
            d.Send(Keys.Left, false);
            Assert.True(Pos(d).X < entry.X, "the player did not walk on after the fade");

            // Right off the road's right edge: back into town at its left-hand entry.
            foreach (int w in Walk(d, Keys.Right, () => Play(d).CurrentMapIndex == 0)) yield return w;
            Assert.Equal(new Vector2(6, 400), Pos(d));
        }

        [Fact]
        public void AMapWithoutScrollingKeepsTheCameraAndThePlayerInsideTheScreen()
        {
            GameDriver.Run(d => NoScrolling(d));
        }

        static IEnumerable<int> NoScrolling(GameDriver d)
        {
            foreach (int w in d.StartNewGame()) yield return w;

            // The town set not to scroll: the camera stays put and the player stops at the
            // screen's right side (1280 - 32) although the map goes on.
            var maps = GameDriver.Field<List<XMLContentShared.MapData>>(Play(d), "mapList");
            maps[0].AllowScrolling = 0;
            Play(d).playerSprite.RealPosition = new Vector2(700, 390);
            Session.Camera.Position = new Vector2(60, 30);
            foreach (int w in d.Hold(Keys.Right, 150)) yield return w;
            Assert.Equal(new Vector2(1245, 390), Pos(d));
            Assert.Equal(new Vector2(60, 30), Camera);
        }
    }
}
