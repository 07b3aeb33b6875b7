using UnityEngine;
using System.Collections;

// Start component of the "LoadingScreen" scene (Globals.RunLoadingScreen): puts up a loading tip, then loads
// the scene that Globals says comes next.
public class LoadingScreen : MonoBehaviour
{
	public UILabel m_TipText;
	public UITexture m_TipCharacter;

	public static void Log(string strString = "")
	{
		Debug.Log(strString);
	}

	IEnumerator Start()
	{
		string strNextScene = Globals.GetNextScene();
		GameDataChallenge chalIfEntering = (strNextScene != Globals.SCENE_FRONT_END) ? GameData.GetInstance().GetCurrentChallenge() : null;

		LoadingTip tip = GameData.GetInstance().GetLoadingTips().SelectSuitableTip(chalIfEntering, false);
		if (tip != null)
		{
			m_TipText.text = Text.Get(tip.GetTextID());
			m_TipCharacter.mainTexture = UIScreenManager.GetDialogCharacterTexture(tip.GetCharImage(), false);
			Log("Loading tip: " + m_TipText.text);
		}

		Log("Loading " + strNextScene);
		yield return Globals.LoadSceneAsync(strNextScene);
	}
}
