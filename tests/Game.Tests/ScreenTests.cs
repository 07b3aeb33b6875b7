using UnityEngine;
using Xunit;

public class ScreenTests
{
    static UIScreenManager Manager
    {
        get { return UIScreenManager.GetInstance(); }
    }

    [Fact]
    public void ScreensActivateByNameTakeAModalAndGoBack()
    {
        Fresh.Run(ActivateModalBack);
    }

    static void ActivateModalBack()
    {
        using (TestGame game = new TestGame())
        {
            GameHost.Wait(3.0f);
            Manager.ActivateScreen("PlayerProfile");
            GameHost.Wait(1.0f);
            UIScreen profile = Manager.GetCurrentScreen();
            Assert.Equal("PlayerProfile", profile.GetName());
            Assert.Equal("MainMenu", Manager.GetPrevScreen().GetName());
            Assert.False(Manager.FindScreenByName("MainMenu").gameObject.activeSelf);
            Assert.True(profile.CanProcessInput());

            Manager.ActivateScreen("EnergyRefill", EUIScreenActivate.ActivateModalDialog);
            GameHost.Wait(1.0f);
            Assert.True(Manager.IsModalDialogActive());
            Assert.False(profile.CanProcessInput());
            Assert.True(Manager.GetCurrentModalDialog().CanProcessInput());

            Manager.ActivateScreen(null, EUIScreenActivate.CloseModalDialog);
            GameHost.Wait(1.0f);
            Assert.False(Manager.IsModalDialogActive());
            Assert.True(profile.CanProcessInput());

            Manager.Back();
            GameHost.Wait(1.0f);
            Assert.Equal("MainMenu", Manager.GetCurrentScreen().GetName());
        }
    }

    [Fact]
    public void AButtonIsIgnoredWhileItsScreenCannotTakeInput()
    {
        Fresh.Run(ButtonUnderModal);
    }

    static void ButtonUnderModal()
    {
        using (TestGame game = new TestGame())
        {
            GameHost.Wait(3.0f);
            Manager.ActivateScreen("EnergyRefill", EUIScreenActivate.ActivateModalDialog);
            GameHost.Wait(1.0f);
            Assert.False(GameHost.Click("Play"));
            GameHost.Wait(1.0f);
            Assert.Equal("MainMenu", Manager.GetCurrentScreen().GetName());

            Manager.ActivateScreen(null, EUIScreenActivate.CloseModalDialog);
            GameHost.Wait(1.0f);
            Assert.True(GameHost.Click("Play"));
            GameHost.Wait(1.0f);
            Assert.NotEqual("MainMenu", Manager.GetCurrentScreen().GetName());
        }
    }

    [Fact]
    public void AMessageBoxCallsBackWithTheButtonPressed()
    {
        Fresh.Run(MessageBoxAnswers);
    }

    static void MessageBoxAnswers()
    {
        using (TestGame game = new TestGame())
        {
            GameHost.Wait(3.0f);
            EMessageBoxResult answer = EMessageBoxResult.None;
            UIScreen_Dialog_MessageBox box = UIScreen_Dialog_MessageBox.GetInstance();

            box.ShowMessageBox("Title", "Go on?", EMessageBoxButtons.YesNo, r => answer = r);
            GameHost.Wait(1.0f);
            Assert.Contains("modal: MessageBox", GameHost.Screen());
            Assert.Contains("GO ON?", GameHost.Screen().ToUpper());
            Assert.True(GameHost.Click("YesButton"));
            GameHost.Wait(1.0f);
            Assert.Equal(EMessageBoxResult.Yes, answer);
            Assert.False(Manager.IsModalDialogActive());

            box.ShowMessageBox("Title", "Again?", EMessageBoxButtons.YesNo, r => answer = r);
            GameHost.Wait(1.0f);
            Assert.True(GameHost.Click("NoButton"));
            GameHost.Wait(1.0f);
            Assert.Equal(EMessageBoxResult.No, answer);
        }
    }
}
