using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using test.GameScreens;
using Xunit;

namespace test.Tests
{
    public class NewGameTests
    {
        [Fact]
        public void ANameFadesIntoTheFirstMap()
        {
            GameDriver.Run(d => Script(d));
        }

        static IEnumerable<int> Script(GameDriver d)
        {
            foreach (int w in d.StartNewGame()) yield return w;
            Assert.Equal("A", GamePlayScreen.HERO_NAME);
            Assert.Equal(new Microsoft.Xna.Framework.Vector2(700, 390), d.Game1.gamePlayScreen.playerSprite.RealPosition);
        }
    }
}
