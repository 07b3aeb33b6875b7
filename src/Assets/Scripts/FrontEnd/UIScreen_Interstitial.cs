using UnityEngine;

// The story/feature interstitial: shows a dialog snippet page by page (character, big image, title, text),
// then performs the snippet's action or returns to the challenge map.
public class UIScreen_Interstitial : UIScreen
{
	// set while an interstitial has been shown, so the map doesn't follow it straight up with a weapon deal
	public static bool s_bInterstitialActive = false;

	public UITexture	m_CharacterLeft;
	public UITexture	m_CharacterRight;
	public UITexture	m_BigImage;
	public UILabel		m_Title;
	public UILabel		m_BodyText;
	public UILabel		m_PageDots;
	public GameObject	m_NextButton;
	public GameObject	m_ActionButton;
	public UILabel		m_ActionButtonText;
	public GameObject	m_CloseButton;
	public AudioSource	m_VoiceSource;

	private GameDataDialogSnippet	m_Snippet;
	private int						m_iPage = 0;

	public void Setup(GameDataDialogSnippet snippet)
	{
		m_Snippet = snippet;
		m_iPage = 0;
		s_bInterstitialActive = true;

		ShowPage();
	}

	public override void Enter()
	{
		ShowPage();
	}

	public override void Exit()
	{
		if (m_VoiceSource != null)
		{
			m_VoiceSource.Stop();
		}
	}

	private bool IsLastPage()
	{
		return m_Snippet == null || m_iPage >= m_Snippet.GetNumPages() - 1;
	}

	private void ShowPage()
	{
		if (m_Snippet == null || m_Snippet.GetNumPages() == 0)
		{
			return;
		}

		GameDataDialogSnippetPage page = m_Snippet.GetPage(m_iPage);

		m_Title.text = page.m_strTitle.ToUpper();
		m_BodyText.text = page.m_strBodyText;
		m_PageDots.text = (m_Snippet.GetNumPages() > 1) ? Text.GetPageDots(m_iPage, m_Snippet.GetNumPages()) : string.Empty;

		// story pages put the character on the left or on the right, feature pages show a big picture
		bool bHasCharacter = (page.m_strCharacterIcon != string.Empty);
		bool bLeft = bHasCharacter && page.m_eLayout != ESnippetLayout.StoryR;
		bool bRight = bHasCharacter && page.m_eLayout == ESnippetLayout.StoryR;
		bool bBigImage = (page.m_eLayout == ESnippetLayout.Feature && page.m_strBigImage != string.Empty);

		NGUITools.SetActive(m_CharacterLeft.gameObject, bLeft);
		NGUITools.SetActive(m_CharacterRight.gameObject, bRight);
		NGUITools.SetActive(m_BigImage.gameObject, bBigImage);

		if (bLeft)
		{
			m_CharacterLeft.mainTexture = UIScreenManager.GetDialogCharacterTexture(page.m_strCharacterIcon, false);
		}
		if (bRight)
		{
			m_CharacterRight.mainTexture = UIScreenManager.GetDialogCharacterTexture(page.m_strCharacterIcon, true);
		}
		if (bBigImage)
		{
			m_BigImage.mainTexture = UIScreenManager.GetChallengeInfoImage(page.m_strBigImage);
		}

		// the last page offers the snippet's action
		bool bLastPage = IsLastPage();
		bool bAction = bLastPage && m_Snippet.HasAction();
		NGUITools.SetActive(m_NextButton, !bLastPage);
		NGUITools.SetActive(m_ActionButton, bAction);
		NGUITools.SetActive(m_CloseButton, bLastPage);
		if (bAction)
		{
			m_ActionButtonText.text = m_Snippet.GetActionButtonText().ToUpper();
		}

		PlayVoice(page.m_strAudioClip);
	}

	private void PlayVoice(string strClip)
	{
		if (m_VoiceSource == null)
		{
			return;
		}

		m_VoiceSource.Stop();
		if (strClip != string.Empty)
		{
			AudioClip clip = Resources.Load(strClip, typeof(AudioClip)) as AudioClip;
			if (clip != null)
			{
				m_VoiceSource.clip = clip;
				m_VoiceSource.Play();
			}
		}
	}

	public void NextButtonPressed()
	{
		if (m_Snippet == null)
		{
			return;
		}

		if (IsLastPage())
		{
			Dismiss(false);
		}
		else
		{
			m_iPage++;
			ShowPage();
		}
	}

	public void ActionButtonPressed()
	{
		Dismiss(true);
	}

	public void CloseButtonPressed()
	{
		Dismiss(false);
	}

	public override void ButtonPressed(string strButton)
	{
		if (strButton == "Back" || strButton == "HWBack")
		{
			Dismiss(false);
		}
	}

	private void Dismiss(bool bPerformAction)
	{
		GameDataDialogSnippet snippet = m_Snippet;
		if (snippet == null)
		{
			return;
		}
		m_Snippet = null;

		// the snippet has been seen: never show it again
		if (snippet.IsUnlocked())
		{
			snippet.DismissedCallback();
		}
		GameData.GetInstance().GetNewDialogSnippets().Remove(snippet);
		GameData.GetInstance().Save();

		if (bPerformAction && snippet.HasAction())
		{
			snippet.PerformAction();
		}

		// an action that goes nowhere, or none at all: back to the map (which shows the next snippet, if any)
		if (m_ScreenManager.GetNextScreen() == null)
		{
			m_ScreenManager.ActivateScreen("ChallengeMap", EUIScreenActivate.Normal);
		}
	}
}
