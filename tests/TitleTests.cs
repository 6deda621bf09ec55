using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using test.GameComponents;
using test.GameInformation;
using test.GameScreens;
using Xunit;

namespace test.Tests
{
    /// <summary>
    /// The title (Start, credits, exit), the name screen, the end of the game, Exit Game in the
    /// game menu, and the screen fades these paths go through.
    /// </summary>
    public class TitleTests
    {
        static readonly Vector2 TownStart = new Vector2(700, 390);

        // ---- job 1: Start ----

        [Fact]
        public void StartBindsThePadAndOpensTheTitleMenu()
        {
            GameDriver.Run(d => Start(d));
        }

        static IEnumerable<int> Start(GameDriver d)
        {
            StartScreen title = d.Game1.startScreen;
            yield return 10;
            foreach (int w in d.Press(Keys.Enter, Keys.Down)) yield return w;
            Assert.False(title.DeviceReady);
            Assert.True(title.Enabled && !d.Game1.nameHeroScreen.Enabled, "the title picture reacted before Start");
            Assert.Equal(0, title.gotExit());

            foreach (int w in d.Press(Keys.Space, 10)) yield return w;
            Assert.True(title.DeviceReady, "no storage device after Start");
            Assert.Equal(PlayerIndex.One, LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One));
            // Four entries, wrapping at both ends.
            foreach (int w in d.Press(Keys.Down)) yield return w;
            Assert.Equal(1, title.gotExit());
            foreach (int w in d.Press(Keys.Up, Keys.Up)) yield return w;
            Assert.Equal(3, title.gotExit());
            foreach (int w in d.Press(Keys.Down, Keys.Enter)) yield return w;
            Assert.True(d.Game1.nameHeroScreen.Enabled, "New Game did not open the name screen");
        }

        // ---- job 2: Credits ----

        [Fact]
        public void CreditsScrollWithTheArrowsAndEnterReturnsToTheTitle()
        {
            GameDriver.Run(d => Credits(d));
        }

        static IEnumerable<int> Credits(GameDriver d)
        {
            FieldInfo text = typeof(CreditsScreen).GetField("stringPos", BindingFlags.NonPublic | BindingFlags.Instance);
            Vector2 Pos() => (Vector2)text.GetValue(d.Game1.creditsScreen);
            yield return 5;
            foreach (int w in d.Press(Keys.Space, Keys.Down, Keys.Down, Keys.Enter)) yield return w;
            Assert.True(d.Game1.creditsScreen.Enabled);
            Assert.Equal(new Vector2(128, 72), Pos());

            foreach (int w in d.Hold(Keys.Down, 20)) yield return w;
            Assert.True(Pos().Y < 0, "Down did not scroll the text up");
            foreach (int w in d.Hold(Keys.Up, 60)) yield return w;
            Assert.Equal(72, Pos().Y);
            foreach (int w in d.Hold(Keys.Right, 90)) yield return w;
            Assert.Equal(-500, Pos().X);
            foreach (int w in d.Hold(Keys.Left, 90)) yield return w;
            Assert.Equal(228, Pos().X);

            foreach (int w in d.Press(Keys.Enter)) yield return w;
            Assert.True(d.Game1.startScreen.Enabled, "Enter did not return to the title");
            Assert.Equal(2, d.Game1.startScreen.gotExit());
            foreach (int w in d.Press(Keys.Enter)) yield return w;
            Assert.True(d.Game1.creditsScreen.Enabled);
            Assert.Equal(new Vector2(128, 72), Pos());
        }

        // ---- jobs 3 and 14: Exit closes the window ----
        // GameDriver closes the game itself when a script ends, so these scripts wait on after
        // the press and fail if they are ever resumed: only a game that exited passes.

        [Fact]
        public void ExitOnTheTitleClosesTheWindow()
        {
            GameDriver.Run(d => ExitFromTitle(d));
        }

        static IEnumerable<int> ExitFromTitle(GameDriver d)
        {
            yield return 5;
            foreach (int w in d.Press(Keys.Space, Keys.Up)) yield return w;
            Assert.Equal(3, d.Game1.startScreen.gotExit());
            foreach (int w in d.Press(Keys.Enter)) yield return w;
            yield return 300;
            Assert.Fail("Exit on the title did not close the game");
        }

        [Fact]
        public void ExitGameInTheGameMenuClosesTheWindow()
        {
            GameDriver.Run(d => ExitFromMenu(d));
        }

        static IEnumerable<int> ExitFromMenu(GameDriver d)
        {
            foreach (int w in d.StartNewGame()) yield return w;
            foreach (int w in d.Press(Keys.G)) yield return w;
            foreach (int w in d.Until(() => d.Game1.itemScreen.Enabled && !GameMenuScreen.screenFader.IsFadeIn)) yield return w;
            // Up from Item wraps to Exit Game, the last entry.
            foreach (int w in d.Press(Keys.Up, Keys.Enter)) yield return w;
            yield return 300;
            Assert.Fail("Exit Game did not close the game");
        }

        // ---- job 4: New game and hero name ----

        [Fact]
        public void TheTypedNameStartsTheGameAndTheEldersGreetsIt()
        {
            GameDriver.Run(d => NameHero(d));
        }

        static IEnumerable<int> NameHero(GameDriver d)
        {
            yield return 5;
            foreach (int w in d.Press(Keys.Space, Keys.Enter)) yield return w;
            // END (row 3, last column) with no letters does nothing.
            foreach (int w in d.Press(Keys.Down, Keys.Down, Keys.Down, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Enter)) yield return w;
            yield return 10;
            Assert.True(d.Game1.nameHeroScreen.Enabled, "END with no letters left the name screen");
            Assert.Equal("", ShownName(d));

            // Z (capitals first), CAPS, e, G deletes it, e again, d.
            foreach (int w in d.Press(Keys.Left, Keys.Left, Keys.Enter, Keys.Right, Keys.Enter, Keys.Down, Keys.Left, Keys.Enter)) yield return w;
            Assert.Equal("Ze", ShownName(d));
            foreach (int w in d.Press(Keys.G)) yield return w;
            Assert.Equal("Z", ShownName(d));
            foreach (int w in d.Press(Keys.Enter, Keys.Left, Keys.Enter)) yield return w;
            Assert.Equal("Zed", ShownName(d));

            // Up from row 0 wraps to row 3; END is three to the right.
            foreach (int w in d.Press(Keys.Up, Keys.Right, Keys.Right, Keys.Right, Keys.Enter)) yield return w;
            foreach (int w in d.Until(() => d.Game1.gamePlayScreen.Enabled)) yield return w;
            Assert.Equal("Zed", GamePlayScreen.HERO_NAME);
            Assert.Equal(TownStart, d.Game1.gamePlayScreen.playerSprite.RealPosition);
            yield return 30;

            // Beside the Elder (704,288), whose line begins with the hero's name.
            d.Game1.gamePlayScreen.playerSprite.RealPosition = new Vector2(704, 336);
            foreach (int w in d.Press(Keys.B, 10)) yield return w;
            Assert.StartsWith("Zed! Your friends", GamePlayScreen.gameDialogue.DialogueList.FirstOrDefault());
        }

        /// <summary>
        /// The name line the name screen draws, without its blank slots.
        /// </summary>
        static string ShownName(GameDriver d)
        {
            FieldInfo slots = typeof(NameHeroScreen).GetField("heroname", BindingFlags.NonPublic | BindingFlags.Instance);
            return string.Join("", (string[])slots.GetValue(d.Game1.nameHeroScreen)).Trim();
        }

        static int GridIndex(GameDriver d)
        {
            return (int)typeof(NameHeroScreen).GetField("selectedIndex", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(d.Game1.nameHeroScreen);
        }

        [Fact]
        public void TheNameGridWrapsAndKeepsNineLettersAtMost()
        {
            GameDriver.Run(d => NameGrid(d));
        }

        static IEnumerable<int> NameGrid(GameDriver d)
        {
            yield return 5;
            foreach (int w in d.Press(Keys.Space, Keys.Enter)) yield return w;
            // Rows wrap sideways, columns wrap up and down; 19 and 20 lead down to DELETE (28),
            // where Left and Right do nothing, down to CAPS (26) and up to 19.
            var steps = new (Keys key, int index)[]
            {
                (Keys.Left, 6), (Keys.Right, 0), (Keys.Up, 21), (Keys.Down, 0), (Keys.Down, 7),
                (Keys.Down, 14), (Keys.Left, 20), (Keys.Right, 14), (Keys.Left, 20), (Keys.Down, 28),
                (Keys.Left, 28), (Keys.Right, 28), (Keys.Down, 26), (Keys.Up, 28), (Keys.Up, 19),
            };
            foreach (var step in steps)
            {
                int from = GridIndex(d);
                foreach (int w in d.Press(step.key)) yield return w;
                Assert.True(step.index == GridIndex(d), step.key + " from " + from + " went to " + GridIndex(d) + ", not " + step.index);
            }
            // Deleting with no letters does nothing.
            foreach (int w in d.Press(Keys.G, Keys.Down, Keys.Enter, Keys.Up)) yield return w;
            Assert.Equal("", ShownName(d));

            // Ten presses on T keep nine; DELETE removes the last one.
            for (int i = 0; i < 10; i++)
                foreach (int w in d.Press(Keys.Enter)) yield return w;
            Assert.Equal("TTTTTTTTT", ShownName(d));
            foreach (int w in d.Press(Keys.Down, Keys.Enter)) yield return w;
            Assert.Equal("TTTTTTTT", ShownName(d));
            foreach (int w in d.Press(Keys.Down, Keys.Right, Keys.Enter)) yield return w;
            foreach (int w in d.Until(() => d.Game1.gamePlayScreen.Enabled)) yield return w;
            Assert.Equal("TTTTTTTT", GamePlayScreen.HERO_NAME);
        }

        [Fact]
        public void TheHeroNameReplacesAlanInTheMenusAndTheBattle()
        {
            GameDriver.Run(d => NameEverywhere(d));
        }

        static IEnumerable<int> NameEverywhere(GameDriver d)
        {
            foreach (int w in d.StartNewGame()) yield return w;
            Assert.Equal("A", GamePlayScreen.HERO_NAME);

            foreach (int w in d.Press(Keys.G)) yield return w;
            foreach (int w in MenuSettled(d)) yield return w;
            AssertShowsTheName(d, d.Game1.itemScreen, "the party list of the game menu");

            // Status of the first member.
            foreach (int w in d.Press(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Enter, Keys.Enter)) yield return w;
            foreach (int w in MenuSettled(d)) yield return w;
            Assert.Equal(GameMenuScreen.MenuType.Status, GameMenuScreen.menuStatus);
            AssertShowsTheName(d, d.Game1.itemScreen, "the status page");

            // Back out to the map (status, members, main page), then an encounter on the road.
            for (int i = 0; i < 3; i++)
            {
                foreach (int w in d.Press(Keys.G)) yield return w;
                foreach (int w in MenuSettled(d)) yield return w;
            }
            Assert.True(d.Game1.gamePlayScreen.Enabled);
            GoToRoad(d, new Vector2(600, 400));
            GameInfo.party["Alan"].Experience = 49;
            d.Game1.gamePlayScreen.playerSprite.DistanceTraveled = 100000;
            foreach (int w in d.Until(() => d.Game1.battleScreen.Enabled)) yield return w;
            yield return 30;
            AssertShowsTheName(d, d.Game1.battleScreen, "the battle's status box");

            foreach (Sprite monster in BattleScreen.monsterSprites)
                monster.Alive = false;
            foreach (int w in d.Until(() => BattleScreen.battleEndMenuScreen.endMessages.Count > 0)) yield return w;
            Assert.Contains("A has leveled up!", BattleScreen.battleEndMenuScreen.endMessages);
        }

        static IEnumerable<int> MenuSettled(GameDriver d)
        {
            yield return 2;
            foreach (int w in d.Until(() => !GameMenuScreen.screenFader.IsFadeOut && !GameMenuScreen.screenFader.IsFadeIn)) yield return w;
            yield return 2;
        }

        /// <summary>
        /// Draws the screen as it stands with the chosen name and again with the stored "Alan":
        /// the two pictures differ only if the screen shows the chosen name.
        /// </summary>
        static void AssertShowsTheName(GameDriver d, DrawableGameComponent screen, string where)
        {
            string name = GamePlayScreen.HERO_NAME;
            Color[] chosen = Picture(d, screen);
            GamePlayScreen.HERO_NAME = "Alan";
            Color[] stored = Picture(d, screen);
            GamePlayScreen.HERO_NAME = name;
            Assert.False(chosen.SequenceEqual(stored), where + " shows \"Alan\", not the hero's name");
        }

        static Color[] Picture(GameDriver d, DrawableGameComponent screen)
        {
            GraphicsDevice device = d.Game1.GraphicsDevice;
            using (RenderTarget2D target = new RenderTarget2D(device, 1280, 720))
            {
                device.SetRenderTarget(target);
                device.Clear(Color.Black);
                Game1.spriteBatch.Begin();
                screen.Draw(new GameTime());
                Game1.spriteBatch.End();
                device.SetRenderTarget(null);
                Color[] pixels = new Color[1280 * 720];
                target.GetData(pixels);
                return pixels;
            }
        }

        /// <summary>
        /// Puts the player on the road (map 1) at a position, as its map switch does.
        /// </summary>
        static void GoToRoad(GameDriver d, Vector2 position)
        {
            GamePlayScreen play = d.Game1.gamePlayScreen;
            play.playerSprite.RealPosition = position;
            play.playerSprite.NextPosition = position;
            play.SwitchMapIndex(1, false);
            play.playerSprite.DistanceTraveled = 0;
        }

        // ---- job 13: End of game ----

        [Fact]
        public void TheRoadsEndFadesToTheEndScreenThenTheTitleAndANewGameStarts()
        {
            GameDriver.Run(d => EndOfGame(d));
        }

        static IEnumerable<int> EndOfGame(GameDriver d)
        {
            foreach (int w in d.StartNewGame()) yield return w;
            // East of the end tiles (2-3, 30-31); in trial mode they run event 26.
            GoToRoad(d, new Vector2(200, 960));
            d.Send(Keys.Left, true);
            foreach (int w in d.Until(() => GamePlayScreen.gameDialogue.DrawDialogue, 300)) yield return w;
            d.Send(Keys.Left, false);
            Assert.Equal("This is as far as the trial version goes.", GamePlayScreen.gameDialogue.DialogueList[0]);
            foreach (int w in d.Press(Keys.B, Keys.B)) yield return w;

            // The map fades to black (IsFadeScreen) and the end screen fades in over it.
            ScreenFader map = GamePlayScreen.screenFader;
            Assert.True(map.IsFadeScreen, "the endgame did not fade the map out");
            foreach (int w in d.Until(() => d.Game1.endOfGameScreen.Enabled, 60)) yield return w;
            Assert.Equal(255, map.TransitionValue);
            Assert.True(EndOfGameScreen.screenFader.IsFadeIn);
            foreach (int w in d.Press(Keys.Enter)) yield return w;
            Assert.True(d.Game1.endOfGameScreen.Enabled, "Enter was taken during the fade in");
            foreach (int w in d.Until(() => !EndOfGameScreen.screenFader.IsFadeIn)) yield return w;
            yield return 30;
            Assert.True(map.TransitionValue == 255 && !map.IsFadeIn && !map.IsFadeScreen, "the map's fader did not stay black");

            foreach (int w in d.Press(Keys.Enter)) yield return w;
            Assert.True(d.Game1.startScreen.Enabled, "Enter did not return to the title");

            // A new game again: the name screen starts empty and takes nine letters again.
            foreach (int w in d.Press(Keys.Enter)) yield return w;
            Assert.Equal("", ShownName(d));
            for (int i = 0; i < 10; i++)
                foreach (int w in d.Press(Keys.Enter)) yield return w;
            foreach (int w in d.Press(Keys.Down, Keys.Down, Keys.Down, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Enter)) yield return w;
            foreach (int w in d.Until(() => d.Game1.gamePlayScreen.Enabled)) yield return w;
            Assert.Equal("AAAAAAAAA", GamePlayScreen.HERO_NAME);
            Assert.Equal(0, d.Game1.gamePlayScreen.CurrentMapIndex);
            Assert.Equal(TownStart, d.Game1.gamePlayScreen.playerSprite.RealPosition);
            Assert.Equal(new[] { "Alan" }, GameInfo.party.Keys);
            foreach (int w in d.Until(() => !map.IsFadeIn, 60)) yield return w;
            Assert.Equal(0, map.TransitionValue);
        }

        // ---- ScreenFader, as the game uses it ----

        [Fact]
        public void ANewGameFadesInAndAMapEdgeFadesOutSwitchesOnceAndFadesIn()
        {
            GameDriver.Run(d => EdgeFades(d));
        }

        static IEnumerable<int> EdgeFades(GameDriver d)
        {
            GamePlayScreen play = d.Game1.gamePlayScreen;
            ScreenFader fader = GamePlayScreen.screenFader;
            yield return 5;
            foreach (int w in d.Press(Keys.Space, Keys.Enter, Keys.Enter, Keys.Down, Keys.Down, Keys.Down)) yield return w;
            foreach (int w in d.Press(Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Right)) yield return w;
            d.Send(Keys.Enter, true);
            yield return 3;
            d.Send(Keys.Enter, false);
            foreach (int w in d.Until(() => play.Enabled)) yield return w;

            // FadeMeIn: from black, 15 a frame; the player can't walk meanwhile.
            List<int> values = new List<int>();
            d.Send(Keys.Left, true);
            while (fader.IsFadeIn)
            {
                values.Add(fader.TransitionValue);
                Assert.Equal(TownStart, play.playerSprite.RealPosition);
                yield return 0;
            }
            d.Send(Keys.Left, false);
            Assert.Equal(Enumerable.Range(0, 17).Select(i => 255 - 15 * i), values);
            Assert.Equal(0, fader.TransitionValue);
            yield return 5;

            // The town's left edge: fade out, SwitchOK for one frame at black, the switch, fade in.
            play.playerSprite.RealPosition = new Vector2(0, 416);
            var frames = new List<(int value, bool switchOK, int map)>();
            d.Send(Keys.Left, true);
            for (int i = 0; i < 60; i++)
            {
                if (i == 5)
                    d.Send(Keys.Left, false);
                frames.Add((fader.TransitionValue, fader.SwitchOK, play.CurrentMapIndex));
                yield return 0;
            }
            Assert.Equal(1, frames.Count(f => f.switchOK));
            int black = frames.FindIndex(f => f.switchOK);
            Assert.Equal((255, true, 0), frames[black]);
            Assert.Equal(Enumerable.Range(1, 17).Select(i => 15 * i), frames.Take(black + 1).Select(f => f.value).Where(v => v > 0));
            Assert.All(frames.Take(black + 1), f => Assert.Equal(0, f.map));
            Assert.Equal(Enumerable.Range(1, 17).Select(i => 255 - 15 * i), frames.Skip(black + 1).Take(17).Select(f => f.value));
            Assert.All(frames.Skip(black + 1), f => Assert.Equal(1, f.map));
            Assert.True(!fader.IsFadeOut && !fader.IsFadeIn && fader.TransitionValue == 0);
        }

        [Fact]
        public void AnEncounterFadesToBlackAtItsOwnSpeedAndStaysBlackUntilTheBattle()
        {
            GameDriver.Run(d => EncounterFade(d));
        }

        static IEnumerable<int> EncounterFade(GameDriver d)
        {
            ScreenFader fader = GamePlayScreen.screenFader;
            foreach (int w in d.StartNewGame()) yield return w;
            GoToRoad(d, new Vector2(600, 400));
            yield return 5;
            d.Game1.gamePlayScreen.playerSprite.DistanceTraveled = 100000;

            List<int> values = new List<int>();
            for (int i = 0; !d.Game1.battleScreen.Enabled; i++)
            {
                Assert.True(i < 120, "no battle after the encounter fade");
                Assert.False(fader.IsFadeIn, "the encounter fade faded back in");
                values.Add(fader.TransitionValue);
                yield return 0;
            }
            // Up by 5 a frame (RANDOM_ENCOUNTER_SPEED) to black, held there with Wait until the
            // battle takes over; then the map's fader is reset for the return.
            List<int> rising = values.SkipWhile(v => v == 0).TakeWhile(v => v < 255).ToList();
            Assert.Equal(Enumerable.Range(1, 50).Select(i => 5 * i), rising);
            Assert.Contains(255, values);
            Assert.False(fader.Wait || fader.IsFadeSpecial);
            Assert.Equal(0, fader.TransitionValue);
            Assert.Equal(ScreenFader.DEFAULT_SPEED, fader.TransitionSpeed);
        }
    }
}
