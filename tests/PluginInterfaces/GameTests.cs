using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response;
using Xunit;

namespace Spotlight.Tests.PluginInterfaces
{
    // The game booster's list holds a game once per executable, whatever the path's case.
    public class GameTests
    {
        [Fact]
        public void SameExecutableInAnotherCase_IsTheSameGame_NamedAfterTheFile()
        {
            var game = new Game("C:/Games/Foo.exe");
            var other = new Game("c:/games/foo.EXE", "Foo Deluxe");

            Assert.Equal("Foo", game.Name);
            Assert.True(game.Equals(other));
            Assert.Equal(game.GetHashCode(), other.GetHashCode());
            Assert.False(game.Equals(new Game("C:/Games/Bar.exe")));
        }
    }
}
