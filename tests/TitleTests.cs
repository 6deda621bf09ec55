using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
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
        // These scripts wait on after the press; they fail if they reach their end, which means
        // the window stayed open.

        [Fact]
        public void ExitOnTheTitleClosesTheWindow()
        {
            GameDriver.Run(d => ExitFromTitle(d), true);
        }

        static IEnumerable<int> ExitFromTitle(GameDriver d)
        {
            yield return 5;
            foreach (int w in d.Press(Keys.Space, Keys.Up)) yield return w;
            Assert.Equal(3, d.Game1.startScreen.gotExit());
            foreach (int w in d.Press(Keys.Enter)) yield return w;
            yield return 300;
        }

        [Fact]
        public void ExitGameInTheGameMenuClosesTheWindow()
        {
            GameDriver.Run(d => ExitFromMenu(d), true);
        }

        static IEnumerable<int> ExitFromMenu(GameDriver d)
        {
            foreach (int w in d.StartNewGame()) yield return w;
            foreach (int w in d.Press(Keys.G)) yield return w;
            foreach (int w in d.Until(() => d.Game1.itemScreen.Enabled && !GameMenuScreen.screenFader.IsFadeIn)) yield return w;
            // Up from Item wraps to Exit Game, the last entry.
            foreach (int w in d.Press(Keys.Up, Keys.Enter)) yield return w;
            yield return 300;
        }

        // ---- job 4: New game and hero name ----

        [Fact]
        public void TheTypedNameStartsTheGame()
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
        public void TheHeroNameReplacesAlanInTheMenus()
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
        internal static void AssertShowsTheName(GameDriver d, DrawableGameComponent screen, string where)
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
            // In trial mode the end tiles run event 26 instead of 22.
            foreach (int w in ToTheEndTiles(d)) yield return w;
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

            // With trial off (the purchase stand-in's switch) the same tiles run event 22.
            Guide.IsTrialMode = false;
            foreach (int w in ToTheEndTiles(d)) yield return w;
            Assert.Equal("You have reached the end of the road.", GamePlayScreen.gameDialogue.DialogueList[0]);
        }

        /// <summary>
        /// From east of the road's end tiles (2-3, 30-31), left until their event shows its line.
        /// </summary>
        static IEnumerable<int> ToTheEndTiles(GameDriver d)
        {
            GoToRoad(d, new Vector2(200, 960));
            d.Send(Keys.Left, true);
            foreach (int w in d.Until(() => GamePlayScreen.gameDialogue.DrawDialogue, 300)) yield return w;
            d.Send(Keys.Left, false);
        }
    }
}
