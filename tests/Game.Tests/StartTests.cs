/*
 * Checks the game's start-up path. The first scene holds the start component and asks for
 * BootScene. The boot then shows a splash, removes its booter and reaches FrontEnd with MainMenu
 * active. Each test hands a static body to Fresh.Run, which runs it in a newly loaded copy of the
 * game.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstSceneRunsTheGamesStartComponentAndAsksForTheBootScene()
    {
        // Fresh.Run finds the body by its declaring type and name and invokes it with no instance,
        // so the body must be a named static method of this class.
        Fresh.Run(FirstScene);
    }

    static void FirstScene()
    {
        using (TestGame game = new TestGame())
        {
            Assert.NotNull(Object.FindObjectOfType<PTOBBManager>());
            // The log is cleared first, so the check below can only match a load request made
            // after this point, not one logged while the game was being built.
            game.Log.Clear();
            GameHost.Wait(0.1f);
            Assert.True(game.Logged("Loading level BootScene"));
            Assert.Equal("BootScene", Application.loadedLevelName);
        }
    }

    [Fact]
    public void BootShowsTheSplashThenReachesTheFirstFrontEndScreen()
    {
        Fresh.Run(Boot);
    }

    static void Boot()
    {
        using (TestGame game = new TestGame())
        {
            GameHost.Wait(0.5f);
            Assert.True(BootManager.IsActive());
            Assert.NotNull(GameObject.Find("[Booter]/Splash").GetComponent<UITexture>().mainTexture);

            GameHost.Wait(3.0f);
            Assert.False(BootManager.IsActive());
            Assert.Null(GameObject.Find("[Booter]"));
            Assert.Equal("FrontEnd", Application.loadedLevelName);
            Assert.NotNull(GameObject.Find("[Global]"));
            Assert.NotNull(GameObject.Find("[HUD]"));
            Assert.NotNull(GameObject.Find("[InGameUI]"));
            UIScreen first = UIScreenManager.GetInstance().GetCurrentScreen();
            Assert.Equal("MainMenu", first.GetName());
            Assert.Equal(EUIScreenState.Active, first.GetState());
        }
    }
}
