/*
 * Shows the version-related startup dialogs through the shared message box.
 * NewVersionDialogCreation first tries the update notice, which appears when the server settings
 * report an update. Only when no update dialog was opened does it check for the upgrade reward.
 * The reward is tied to the "RewardVersion" server setting and tracked by the last rewarded
 * version stored in PlayerPrefs. Confirming the reward stores the current version and grants Gold
 * and ModPoints amounts read from server settings, while choosing Yes on the update dialog opens a
 * store page whose URL a server setting can replace.
 */
using UnityEngine;

public class NewVersionAvailableDialog {
    /// <summary>
    /// When true, skips the version comparison for the reward dialog; the reward setting must still
    /// be present and the reward not yet received.
    /// </summary>
    private static bool Debug_ForceRewardDialog = false;
    /// <summary>
    /// When true, the update dialog is built even if the server settings report no update.
    /// </summary>
    private static bool Debug_ForceNewVersionDialog = false;
    /// <summary>
    /// When true, the dialog body is read from server settings as if the server had enabled the
    /// text override.
    /// </summary>
    private static bool Debug_ForceTextBodyOveride = false;
	public NewVersionAvailableDialog () {
	}
	
	/// <summary>
	/// At most one dialog is opened per call, and the update notice takes priority over the reward.
	/// </summary>
	public static void NewVersionDialogCreation() {
		if(UpdateVersionDialogCreation()) {
			return; // update dialog created first
		}
		UpdatedVersionRewardDialogCreation();
	}

	public static void UpdatedVersionRewardDialogCreation() {
		// "NOT DOWNLOADED" comes back when the server setting is absent, and in that case no
		// reward dialog is shown.
		string sVersionRewarded = PTServerSettings.GetInstance().GetString("RewardVersion","NOT DOWNLOADED");
		if(sVersionRewarded != "NOT DOWNLOADED") {
			PTVersionNumber rewardVersion = PTVersionNumber.ConvertFromString(sVersionRewarded);
			if(!GetHasRecievedUpgradeReward()) {				
				// The current version must equal the reward version and be newer than the first
				// version played, so fresh installs get nothing: first played 1.2 with reward and
				// current 1.3 shows the dialog, but first played 1.3 does not.
				if(Debug_ForceRewardDialog || (PTVersionNumber.GetCurrentVersionNumber() == rewardVersion && PTVersionNumber.GetCurrentVersionNumber() > PTVersionNumber.GetVersionFirstPlayed()) ) {
					UIScreen_Dialog_MessageBox instance = UIScreen_Dialog_MessageBox.GetInstance();
					string sTextBody = Text.Get("STR_VERSIONUPGRADEREWARDBODY");
					instance.ShowMessageBox(Text.Get("STR_VERSIONUPGRADEREWARDTITLE"),sTextBody,EMessageBoxButtons.OkOnly,UpgradedVersionRewardDialogCallback,SoundManager.ESound.UI_Navigate);
				}
			}
		}
	}

	/// <summary>
	/// Only OK grants the reward, and the version is recorded before currency is added. Without the
	/// server keys, the defaults are 10 Gold and 4 ModPoints.
	/// </summary>
	private static void UpgradedVersionRewardDialogCallback(EMessageBoxResult eRes) {
		if(eRes == EMessageBoxResult.OK) {				
			SetHasRecievedUpgradeReward();			
			int MoneyAmount = PTServerSettings.GetInstance().GetInt("RewardVersionGold",10);
			int ModAmount = PTServerSettings.GetInstance().GetInt("RewardVersionMod",4);
			GameData.GetInstance().GetPlayerData().AddCurrency(ECurrencyType.Gold, MoneyAmount, true);
			GameData.GetInstance().GetPlayerData().AddCurrency(ECurrencyType.ModPoints, ModAmount, true);
		}
	}
	
	/// <summary>
	/// Returns true only when the stored version is at least the current one. With stored 1.2 and
	/// current 1.3 it returns false, so each upgrade makes the player eligible again, and an unset
	/// value also returns false.
	/// </summary>
	public static bool GetHasRecievedUpgradeReward() {
		string sVersionRewarded = PlayerPrefs.GetString("LastVersionRewarded","NOT SET");
		if(sVersionRewarded != "NOT SET") {
			PTVersionNumber rewardVersion = PTVersionNumber.ConvertFromString(sVersionRewarded);
			if(rewardVersion < PTVersionNumber.GetCurrentVersionNumber()) { // if it's less then they haven't gotten from this one
				return false;				
			}
			return true;			
		}
		return false;
	}
	
	/// <summary>
	/// Stores the current version as a string, which GetHasRecievedUpgradeReward parses back with
	/// ConvertFromString.
	/// </summary>
	public static void SetHasRecievedUpgradeReward( ) {
		string sVersionStr = PTVersionNumber.GetCurrentVersionNumber().ToString();
		PlayerPrefs.SetString("LastVersionRewarded",sVersionStr);
	}
	
	/// <summary>
	/// The return value tells NewVersionDialogCreation whether a dialog was opened, so the reward
	/// check can be skipped.
	/// </summary>
	public static bool UpdateVersionDialogCreation() {
		bool result = false;
		if(PTServerSettings.GetInstance().IsUpdateAvailable() || Debug_ForceNewVersionDialog) {			
			{
			UIScreen_Dialog_MessageBox instance = UIScreen_Dialog_MessageBox.GetInstance();
			bool haveDirectLink = false;
			
				haveDirectLink = true;	
			string sTextBody = GetMessageTextBody(haveDirectLink);
				
				if(haveDirectLink) {	
					result = true;
					// A Yes/No box whose callback opens the store page only on Yes.
					instance.ShowMessageBox(Text.Get("STR_NEWVERSIONTITLE"),sTextBody,EMessageBoxButtons.YesNo,NewVersionDirectDialogCallback,SoundManager.ESound.UI_Navigate);
				}
				else {	
					result = true;
					instance.ShowMessageBox(Text.Get("STR_NEWVERSIONTITLE"),sTextBody,EMessageBoxButtons.OkOnly,NewVersionNoticeDialogCallback,SoundManager.ESound.UI_Navigate);
				}
		}
	}
		return result;
	}

	/// <summary>
	/// When the override is on, server text is used with the localized string as fallback;
	/// otherwise the localized string is used directly. The link flag picks between the direct and
	/// indirect variants.
	/// </summary>
	private static string GetMessageTextBody(bool haveDirectLink){
		string sTextBody = string.Empty;
		
		if(Debug_ForceTextBodyOveride || PTServerSettings.GetInstance().GetBool("LatestVersionDialog.OverideText",false)) {
			if(haveDirectLink) {
				sTextBody = PTServerSettings.GetInstance().GetString("LatestVersionDialog.DirectLink.TextBody",Text.Get("STR_NEWVERSIONDIRECTBODY"));
			}
			else {
				sTextBody = PTServerSettings.GetInstance().GetString("LatestVersionDialog.InDirectLink.TextBody",Text.Get("STR_NEWVERSIONINDIRECTBODY"));
			}		
		}
		else if(haveDirectLink) {
			sTextBody = Text.Get("STR_NEWVERSIONDIRECTBODY");
		}
		else {
			sTextBody = Text.Get("STR_NEWVERSIONINDIRECTBODY");
		}
	
	
		return sTextBody;
	}

	private static void OpenStorePage() {
		string sURL = "https://itunes.apple.com/us/app/gunfinger/idAPP_ID?mt=8&ign-mpt=uo%3D4";
		// The "ApplUrl" server setting replaces the built-in address when present.
		sURL = PTServerSettings.GetInstance().GetString("ApplUrl",sURL);
		Application.OpenURL(sURL);
	}

	private static void NewVersionDirectDialogCallback(EMessageBoxResult eRes) {
		if(eRes == EMessageBoxResult.Yes) {
			OpenStorePage();
		}
	}
	
	private static void NewVersionNoticeDialogCallback(EMessageBoxResult eRes) {
	}
}
