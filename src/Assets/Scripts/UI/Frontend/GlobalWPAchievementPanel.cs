/*
 * Shows either an achievement's name, description, medal sprite and progress overlay, or a plain
 * titled score entry. SetAchievement stores the achievement and redraws it, while SetScore writes
 * its texts directly and hides the overlay.
 */
using UnityEngine;

public class GlobalWPAchievementPanel : MonoBehaviour
{
	public GameObject    m_AchievementSprite;
	public GameObject    m_QuestionMarkSprite;
	public UILabel       m_AchievementName;
	public UILabel       m_AchievementDesc;
	public bool			m_IsScore = false;

	private Achievement  m_Achievement;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	public void SetAchievement(Achievement ac)
	{
		m_Achievement = ac;
		RefreshLayout();
	}

	public void SetScore( string title, string score, string spriteName )
	{
		// Leaves m_Achievement untouched, so a later RefreshLayout with an achievement already set
		// overwrites these texts.
		m_IsScore = true;
		m_AchievementName.text				= (title);
		m_AchievementDesc.text				= (score);
		m_AchievementSprite.GetComponent<UISprite>().spriteName = spriteName;
		m_QuestionMarkSprite.SetActive( false );
	}

	public Achievement GetAchievement()
	{
		return(m_Achievement);
	}

	public void RefreshLayout()
	{
		if (m_Achievement == null)
			return;

		m_AchievementName.text				= (m_Achievement.GetName().ToUpper());
		m_AchievementDesc.text				= (m_Achievement.GetDescription());

		m_AchievementSprite.GetComponent<UISprite>().spriteName	= GetSpriteName();
		m_AchievementSprite.GetComponent<UISprite>().enabled		= false;
		m_AchievementSprite.GetComponent<UISprite>().enabled		= true;

		// The overlay shrinks as progress grows; for example, 25 percent complete gives a fill of
		// 0.75.
		m_QuestionMarkSprite.GetComponent<UISprite>().fillAmount = 1.0f - (m_Achievement.PercentComplete()/100.0f);
	}

	string GetSpriteName()
	{
		// Only Silver and Gold have their own sprites; every other rank falls back to bronze.
		switch (m_Achievement.GetRank())
		{
		case AchievementRank.Silver:
			return "achievement_medals_silver";
			
		case AchievementRank.Gold:
			return "achievement_medals_gold";
		
		default:
			return "achievement_medals_bronze";
		}
	}
}
