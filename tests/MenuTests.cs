using Xunit;

namespace Tests
{
    public class MenuTests
    {
        [Fact]
        public void FirstStartResetsThePlayersDataAndShowsTheRootPanel()
        {
            using (var run = new Run())
            {
                var screen = run.Screen;
                Assert.Contains("panel: root", screen);
                Assert.Contains("Batteries: | 0 | Best: | 0", screen);
                Assert.Equal(1, run.Static("UserData", "Level1unLocked"));
                Assert.Equal(1f, run.Static("UserData", "SFXVolume"));
            }
        }
    }
}
