using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstSceneRunsTheGamesStartComponentAndAsksForTheBootScene()
    {
        using (TestGame game = new TestGame())
        {
            Assert.NotNull(Object.FindObjectOfType<PTOBBManager>());
            game.Log.Clear();
            GameHost.Wait(0.1f);
            Assert.True(game.Logged("Loading level BootScene"));
            Assert.Equal("BootScene", Application.loadedLevelName);
        }
    }
}
