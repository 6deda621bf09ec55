using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace test.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartBindsThePadAndShowsTheTitleMenu()
        {
            GameDriver.Run(Script);
        }

        static IEnumerable<int> Script(GameDriver d)
        {
            yield return 10;
            Assert.False(d.Game1.startScreen.DeviceReady);
            foreach (int w in d.Press(Keys.Space, 10)) yield return w;
            Assert.True(d.Game1.startScreen.DeviceReady);
        }
    }
}
