/*
 * Shows a Yes/No box saying how much of a currency is needed; Yes opens the ShopSelect screen, and
 * any other answer does nothing here.
 */
using UnityEngine;

public class PTPurchaseHelper
{
    // Tells the player that iAmount of eCurrency is needed and offers the shop
    public static void NotEnoughPrompt(ECurrencyType eCurrency, int iAmount)
    {
        // Without a message box screen, it logs a warning and shows nothing.
        UIScreen_Dialog_MessageBox kDlg = UIScreen_Dialog_MessageBox.GetInstance();
        if (kDlg == null)
        {
            Debug.LogWarning("PTPurchaseHelper.NotEnoughPrompt: no message box screen");
            return;
        }

        string strTitle = Text.Get("STR_NOTENOUGH_TITLE");
        // The formatted amount is the localised message's first format argument.
        string strMessage = string.Format(Text.Get("STR_NOTENOUGH_MESSAGE"), Text.Currency(iAmount, eCurrency, true));

        kDlg.ShowMessageBox(strTitle, strMessage, EMessageBoxButtons.YesNo, NotEnoughDialogCallback, SoundManager.ESound.UI_Navigate);
    }

    private static void NotEnoughDialogCallback(EMessageBoxResult eResult)
    {
        if (eResult == EMessageBoxResult.Yes)
        {
            UIScreenManager.GetInstance().ActivateScreen("ShopSelect", EUIScreenActivate.Normal);
        }
    }
}
