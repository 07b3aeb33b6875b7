/*
 * Drives UIScreenManager directly and through clicks to check screen switching, the back stack,
 * input blocking under a modal, message box callbacks and the wallet labels of the info bar. Each
 * body runs in Fresh.Run, boots a TestGame and waits 3 seconds of game time for the boot. It then
 * pairs each call or click with a wait, so that transitions finish before the asserts.
 */
using UnityEngine;
using Xunit;

public class ScreenTests
{
    static UIScreenManager Manager
    {
        get { return UIScreenManager.GetInstance(); }
    }

    [Fact]
    public void ScreensActivateByNameAndGoBack()
    {
        Fresh.Run(ActivateAndBack);
    }

    static void ActivateAndBack()
    {
        using (TestGame game = new TestGame())
        {
            GameHost.Wait(3.0f);
            Manager.ActivateScreen("PlayerProfile");
            GameHost.Wait(1.0f);
            UIScreen profile = Manager.GetCurrentScreen();
            Assert.Equal("PlayerProfile", profile.GetName());
            // The previous screen is kept as the way back but hidden, and the new screen accepts
            // input.
            Assert.Equal("MainMenu", Manager.GetPrevScreen().GetName());
            Assert.False(Manager.FindScreenByName("MainMenu").gameObject.activeSelf);
            Assert.True(profile.CanProcessInput());

            Manager.Back();
            GameHost.Wait(1.0f);
            Assert.Equal("MainMenu", Manager.GetCurrentScreen().GetName());

            // three screens asked for in one frame: the first one to leave still goes
            Manager.ActivateScreen("PlayerProfile");
            Manager.ActivateScreen("Credits");
            Manager.ActivateScreen("Options");
            GameHost.Wait(1.0f);
            // The last request wins, and none of the screens passed through stays active.
            Assert.Equal("Options", Manager.GetCurrentScreen().GetName());
            Assert.False(Manager.FindScreenByName("MainMenu").gameObject.activeSelf);
            Assert.False(Manager.FindScreenByName("Credits").gameObject.activeSelf);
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
            // A modal dialog over the main menu makes its buttons refuse clicks, so Click returns
            // false and the screen stays.
            Manager.ActivateScreen("EnergyRefill", EUIScreenActivate.ActivateModalDialog);
            GameHost.Wait(1.0f);
            Assert.False(GameHost.Click("Play"));
            GameHost.Wait(1.0f);
            Assert.Equal("MainMenu", Manager.GetCurrentScreen().GetName());

            // A null name with CloseModalDialog closes the open modal, after which Play works
            // again.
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

            // The callback stores the result. answer starts as None, so a callback that never runs
            // fails the check.
            box.ShowMessageBox("Title", "Go on?", EMessageBoxButtons.YesNo, r => answer = r);
            GameHost.Wait(1.0f);
            Assert.Contains("modal: MessageBox", GameHost.Screen());
            // Upper-casing the dump makes the match independent of how the label cases its text.
            Assert.Contains("GO ON?", GameHost.Screen().ToUpper());
            Assert.True(GameHost.Click("YesButton"));
            GameHost.Wait(1.0f);
            Assert.Equal(EMessageBoxResult.Yes, answer);
            Assert.False(Manager.IsModalDialogActive());

            // The same instance is shown again and this time reports No.
            box.ShowMessageBox("Title", "Again?", EMessageBoxButtons.YesNo, r => answer = r);
            GameHost.Wait(1.0f);
            Assert.True(GameHost.Click("NoButton"));
            GameHost.Wait(1.0f);
            Assert.Equal(EMessageBoxResult.No, answer);
        }
    }
}

public class InfoBarTests
{
    [Fact]
    public void TheInfoBarShowsTheWalletAndItsButtons()
    {
        Fresh.Run(InfoBar);
    }

    static void InfoBar()
    {
        using (TestGame game = new TestGame())
        {
            GameHost.Wait(3.0f);
            GameDataPlayer player = GameData.GetInstance().GetPlayerData();
            PTGlobalInfoBar bar = PTGlobalInfoBar.GetInstance();
            // After Show with these flags, the back button is enabled and the buy button is not.
            bar.Show(true, false, true);
            GameHost.Wait(1.0f);
            Assert.True(bar.IsVisible());
            // "#,0" groups thousands, so a balance of 12345 is expected as "12,345" under a
            // culture that groups with commas.
            Assert.Equal(string.Format("{0:#,0}", player.GetCurrentCurrency(ECurrencyType.Cash)), bar.m_CashValue.m_Label.text);
            Assert.Equal(string.Format("{0:#,0}", player.GetCurrentCurrency(ECurrencyType.Gold)), bar.m_GoldValue.m_Label.text);
            Assert.True(bar.m_BackButton.isEnabled);
            Assert.False(bar.m_BuyButton.isEnabled);

            player.AddCurrency(ECurrencyType.Gold, 7, false);
            // The 2 s wait gives the label time to catch up with the added gold before the
            // comparison.
            GameHost.Wait(2.0f);
            Assert.Equal(string.Format("{0:#,0}", player.GetCurrentCurrency(ECurrencyType.Gold)), bar.m_GoldValue.m_Label.text);
            Assert.Contains("info bar:", GameHost.Screen());
        }
    }
}
