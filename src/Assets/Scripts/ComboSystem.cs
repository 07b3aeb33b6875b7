/*
 * Tracks a run of scoring actions chained inside a countdown window, works out a multiplier and
 * per-category scores from them, and draws the combo box on the HUD. Callers report actions
 * through AddComboAction, which merges or appends an element, refreshes the timer and recomputes
 * every total. Update counts the timer down each frame and calls EndCombo when it runs out;
 * EndCombo banks the scores into ScoreData and starts a short banking display. UpdateHUD only
 * reads the strings and flags that AddComboAction and EndCombo leave behind, so the score maths
 * and the drawing meet only through these fields. Init must run before the first Update, because
 * Update and UpdateHUD use the cached HUD objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class ComboSystem
{
	private class ComboElementList : List<ComboElement>
	{
	}

	/// <summary>
	/// Definition table indexed by the EComboAction value. Slots the constructor does not fill stay
	/// null, and AddComboAction checks for that before using an entry.
	/// </summary>
	private ComboActionDef[] m_aComboActionDefs = new ComboActionDef[(int)EComboAction.Count];
	/// <summary>
	/// Elements of the running combo in the order they happened. A repeated pluralisable action
	/// merges only into the last element, so Kill, Rat, Kill gives three elements.
	/// </summary>
	private ComboElementList m_CurrentCombo = new ComboElementList();
	/// <summary>
	/// Raw sum of element scores without the multiplier. It is used for the HUD score, the banked
	/// total and RegisterCombo.
	/// </summary>
	private int m_iCurrentComboScore = 0;
	/// <summary>
	/// Sum of the counts of elements whose definition raises the multiplier, clamped between 1 and
	/// the player's maximum. EndCombo does not reset it; EndCombo reads it for the award sound and
	/// the achievement checks.
	/// </summary>
	private int m_iCurrentComboMultiplier = 0;
	/// <summary>
	/// Multiplied score per score category, indexed by the EScoreCategory value. The array size and
	/// the loops over it assume categories 0 to 2.
	/// </summary>
	private int[] m_aCurrentComboScore = new int[3];

	//HUD
	private UILabel m_ComboTextLabel;
	private UISprite m_ComboBoxSprite;
	private UILabel m_CurrentScoreLabel;
	private UITweener m_CurrentScoreTweener;
	private UILabel m_MultiplierLabel;
	private UISprite m_ComboTimerSprite;
	private UILabel m_TotalScoreLabel;
	private UITweener m_TotalScoreTweener;
	private UIPanel m_ComboPanelPanel;
	private ParticleSystem m_TotalScoreParticles;
	/// <summary>
	/// Seconds of combo window for a weapon modifier of 1.
	/// </summary>
	private const float c_fBaseComboTimer = 2.5f;
	/// <summary>
	/// Seconds the banked total stays on screen after a combo is banked; the last 0.3 s of that
	/// time is a fade.
	/// </summary>
	private const float c_fComboBankTime = 1.25f;
	/// <summary>
	/// Full length of the combo window: the base time times the current weapon's modifier. It caps
	/// the timer and scales the fill of the timer sprite.
	/// </summary>
	private float m_fComboTimerDuration = c_fBaseComboTimer;
	/// <summary>
	/// Seconds left in the running combo; it only counts down while the combo has elements.
	/// </summary>
	private float m_fComboTimer = 0;
	/// <summary>
	/// While this is positive, UpdateHUD shows the banked total instead of the running combo.
	/// </summary>
	private float m_fComboBankTimer = 0;
	
	/// <summary>
	/// Display strings built by AddComboAction and pushed to the labels by UpdateHUD, but only when
	/// m_bComboExtended is set.
	/// </summary>
	private string m_strComboText = string.Empty;
	private string m_strComboScore = string.Empty;
	private string m_strTotalScore = string.Empty;

	private GameObject m_ComboPanel;
	private GameObject m_ComboRoot;
	/// <summary>
	/// AddComboAction sets this when a real combo changed, and UpdateHUD clears it once it has
	/// re-laid out the box. Layout therefore happens once per change rather than every frame.
	/// </summary>
	private bool m_bComboExtended = false;
	/// <summary>
	/// One-shot flag from EndCombo. It tells UpdateHUD to restart the total-score tween and
	/// particles on the first banking frame.
	/// </summary>
	private bool m_bJustBanked = false;

	/// <summary>
	/// Fills the definition table. Every display name is read through Text.Get once, here, at
	/// construction.
	/// </summary>
	public ComboSystem()
	{
		m_aComboActionDefs[(int)EComboAction.Kill] = new ComboActionDef(0, Text.Get("STR_COMBO_KILL"), Text.Get("STR_COMBO_KILLS"), true, 1, false, EScoreCategory.Kills);
		m_aComboActionDefs[(int)EComboAction.Target] = new ComboActionDef(0, Text.Get("STR_COMBO_TARGET"), Text.Get("STR_COMBO_TARGETS"), true, 1, false, EScoreCategory.Kills);
		m_aComboActionDefs[(int)EComboAction.BullsEye] = new ComboActionDef(0, Text.Get("STR_COMBO_BULLSEYE"), Text.Get("STR_COMBO_BULLSEYES"), true, 1, true, EScoreCategory.Kills);
		m_aComboActionDefs[(int)EComboAction.AimedBullsEye] = new ComboActionDef(0, Text.Get("STR_COMBO_AIMEDBULLSEYE"), Text.Get("STR_COMBO_AIMEDBULLSEYES"), true, 1, true, EScoreCategory.Kills);
		m_aComboActionDefs[(int)EComboAction.HeadShot] = new ComboActionDef(0, Text.Get("STR_COMBO_HEADSHOT"), Text.Get("STR_COMBO_HEADSHOT"), true, 1, true, EScoreCategory.Kills);
		m_aComboActionDefs[(int)EComboAction.AimedHeadShot] = new ComboActionDef(0, Text.Get("STR_COMBO_AIMEDHEADSHOT"), Text.Get("STR_COMBO_AIMEDHEADSHOTS"), true, 1, true, EScoreCategory.Kills);
		m_aComboActionDefs[(int)EComboAction.CoinPickup] = new ComboActionDef(25, Text.Get("STR_COMBO_COINCATCH"), Text.Get("STR_COMBO_COINCATCHES"), false, 1, true, EScoreCategory.BonusItems);
		m_aComboActionDefs[(int)EComboAction.CoinCatch] = new ComboActionDef(25, Text.Get("STR_COMBO_COINCATCH"), Text.Get("STR_COMBO_COINCATCHES"), false, 1, true, EScoreCategory.BonusItems);
		m_aComboActionDefs[(int)EComboAction.CloseShave] = new ComboActionDef(50, Text.Get("STR_COMBO_CLOSESHAVE"), string.Empty, false, 1, true, EScoreCategory.Kills);
		m_aComboActionDefs[(int)EComboAction.BlownToBits] = new ComboActionDef(50, Text.Get("STR_COMBO_BLOWNTOBITS"), string.Empty, true, 1, false, EScoreCategory.Kills);
		m_aComboActionDefs[(int)EComboAction.Flabulous] = new ComboActionDef(150, Text.Get("STR_COMBO_FLABULOUS"), string.Empty, true, 1, true, EScoreCategory.Kills);
		m_aComboActionDefs[(int)EComboAction.Overkill] = new ComboActionDef(75, Text.Get("STR_COMBO_OVERKILL"), string.Empty, false, 1, true, EScoreCategory.Kills);
		m_aComboActionDefs[(int)EComboAction.Legless] = new ComboActionDef(75, Text.Get("STR_COMBO_LEGLESS"), string.Empty, false, 1, true, EScoreCategory.Kills);
		m_aComboActionDefs[(int)EComboAction.Disarmed] = new ComboActionDef(75, Text.Get("STR_COMBO_DISARMED"), string.Empty, false, 1, true, EScoreCategory.Kills);
		m_aComboActionDefs[(int)EComboAction.Mutilated] = new ComboActionDef(100, Text.Get("STR_COMBO_MUTILATED"), string.Empty, false, 1, true, EScoreCategory.Kills);
		m_aComboActionDefs[(int)EComboAction.Duck] = new ComboActionDef(0, Text.Get("STR_COMBO_DUCK"), Text.Get("STR_COMBO_DUCKS"), true, 1, false, EScoreCategory.BonusItems);
		m_aComboActionDefs[(int)EComboAction.PoisonRubberDuck] = new ComboActionDef(0, Text.Get("STR_COMBO_QUACK"), Text.Get("STR_COMBO_QUACKS"), false, 1, true, EScoreCategory.BonusItems);
		m_aComboActionDefs[(int)EComboAction.Quackula] = new ComboActionDef(0, Text.Get("STR_COMBO_QUACKULA"), Text.Get("STR_COMBO_QUACKULI"), false, 1, true, EScoreCategory.BonusItems);
		m_aComboActionDefs[(int)EComboAction.Snowduck] = new ComboActionDef(0, Text.Get("STR_COMBO_SNOWDUCK"), Text.Get("STR_COMBO_SNOWDUCKS"), false, 1, true, EScoreCategory.BonusItems);
		m_aComboActionDefs[(int)EComboAction.Bottle] = new ComboActionDef(0, Text.Get("STR_COMBO_BOTTLE"), Text.Get("STR_COMBO_BOTTLES"), false, 1, true, EScoreCategory.BonusItems);
		m_aComboActionDefs[(int)EComboAction.Bucket] = new ComboActionDef(0, Text.Get("STR_COMBO_BUCKET"), Text.Get("STR_COMBO_BUCKETS"), false, 1, true, EScoreCategory.BonusItems);
		m_aComboActionDefs[(int)EComboAction.Pumpkin] = new ComboActionDef(0, Text.Get("STR_COMBO_PUMPKIN"), Text.Get("STR_COMBO_PUMPKINS"), false, 1, true, EScoreCategory.BonusItems);
        m_aComboActionDefs[(int)EComboAction.Gift] = new ComboActionDef(0, Text.Get("STR_COMBO_GIFT"), Text.Get("STR_COMBO_GIFTS"), false, 1, true, EScoreCategory.BonusItems);
		m_aComboActionDefs[(int)EComboAction.TinCan] = new ComboActionDef(0, Text.Get("STR_COMBO_TINCAN"), Text.Get("STR_COMBO_TINCANS"), false, 1, true, EScoreCategory.BonusItems);
		m_aComboActionDefs[(int)EComboAction.Rat] = new ComboActionDef(0, Text.Get("STR_COMBO_RAT"), Text.Get("STR_COMBO_RATS"), true, 1, false, EScoreCategory.Kills);
		m_aComboActionDefs[(int)EComboAction.Goose] = new ComboActionDef(0, Text.Get("STR_COMBO_DEGOOSAL"), Text.Get("STR_COMBO_DEGOOSALS"), true, 1, false, EScoreCategory.Kills);
		m_aComboActionDefs[(int)EComboAction.GooseStomach] = new ComboActionDef(0, Text.Get("STR_COMBO_TURBULAR"), string.Empty, true, 1, true, EScoreCategory.Kills);
		m_aComboActionDefs[(int)EComboAction.GooseDeterrer] = new ComboActionDef(25, Text.Get("STR_COMBO_SPEWSTOPPER"), Text.Get("STR_COMBO_SPEWSTOPPERS"), false, 1, false, EScoreCategory.Kills);
		m_aComboActionDefs[(int)EComboAction.Rocket] = new ComboActionDef(25, Text.Get("STR_COMBO_ROCKET"), Text.Get("STR_COMBO_ROCKETS"), false, 1, false, EScoreCategory.Kills);
        m_aComboActionDefs[(int)EComboAction.Life] = new ComboActionDef(50, Text.Get("STR_COMBO_EXTRALIFE"), string.Empty, false, 1, true, EScoreCategory.BonusItems);
		m_aComboActionDefs[(int)EComboAction.Grenade] = new ComboActionDef(50, Text.Get("STR_COMBO_GRENADE"), string.Empty, false, 1, true, EScoreCategory.BonusItems);
		m_aComboActionDefs[(int)EComboAction.MadCow] = new ComboActionDef(50, Text.Get("STR_COMBO_MADCOW"), string.Empty, false, 1, true, EScoreCategory.BonusItems);
		m_aComboActionDefs[(int)EComboAction.DoubleDamage] = new ComboActionDef(50, Text.Get("STR_COMBO_DOUBLEDAMAGE"), string.Empty, false, 1, true, EScoreCategory.BonusItems);
		m_aComboActionDefs[(int)EComboAction.CoinMagnet] = new ComboActionDef(50, Text.Get("STR_COMBO_COINMAGNET"), string.Empty, false, 1, true, EScoreCategory.BonusItems);
		m_aComboActionDefs[(int)EComboAction.HeadPop] = new ComboActionDef(50, Text.Get("STR_COMBO_HEADPOP"), string.Empty, false, 1, true, EScoreCategory.BonusItems);
		m_aComboActionDefs[(int)EComboAction.Shield] = new ComboActionDef(50, Text.Get("STR_COMBO_SHIELD"), string.Empty, false, 1, true, EScoreCategory.BonusItems);
        m_aComboActionDefs[(int)EComboAction.GigaDuckHead] = new ComboActionDef(0, Text.Get("STR_COMBO_GIGADUCK_HEAD"), string.Empty, true, 1, true, EScoreCategory.Kills);
        m_aComboActionDefs[(int)EComboAction.GigaDuckWing] = new ComboActionDef(0, Text.Get("STR_COMBO_GIGADUCK_WING"), Text.Get("STR_COMBO_GIGADUCK_WINGS"), true, 1, true, EScoreCategory.Kills);
		m_aComboActionDefs[(int)EComboAction.UnknownAction] = new ComboActionDef(0, string.Empty, string.Empty, false, 0.25f, false, EScoreCategory.BonusItems);
	}

	/// <summary>
	/// Caches the combo HUD objects found by name under the [HUD] object, then hides the panel.
	/// Update and UpdateHUD use these references, so this must run first.
	/// </summary>
	public void Init()
	{
		GameObject hudObj = GameObject.Find("[HUD]");

		m_ComboRoot = SceneUtil.FindChildGameObject(hudObj, "HUD_Combos", true);
		m_ComboPanel = SceneUtil.FindChildGameObject(hudObj, "HUD_Panel_Combos", true);
		m_ComboPanelPanel = m_ComboPanel.GetComponent<UIPanel>();
		m_ComboBoxSprite = SceneUtil.FindChildGameObject(m_ComboPanel, "Combo_Box", true).GetComponent<UISprite>();
		m_ComboTextLabel = SceneUtil.FindChildGameObject(m_ComboPanel, "Label_ComboText", true).GetComponent<UILabel>();
		m_CurrentScoreLabel = SceneUtil.FindChildGameObject(m_ComboPanel, "Label_ComboCurrScore", true).GetComponent<UILabel>();
		m_CurrentScoreTweener = m_CurrentScoreLabel.gameObject.GetComponent<UITweener>();
		m_MultiplierLabel = SceneUtil.FindChildGameObject(m_ComboPanel, "Label_ComboMultiplier", true).GetComponent<UILabel>();
		m_ComboTimerSprite = SceneUtil.FindChildGameObject(m_ComboPanel, "Combo_Multiplier", true).GetComponent<UISprite>();
		m_TotalScoreLabel = SceneUtil.FindChildGameObject(m_ComboPanel, "Label_ComboTotalScore", true).GetComponent<UILabel>();
		m_TotalScoreTweener = m_TotalScoreLabel.gameObject.GetComponent<UITweener>();
		m_TotalScoreParticles = SceneUtil.FindChildGameObject(m_TotalScoreLabel.gameObject, "Particles", true).GetComponent<ParticleSystem>();
		// The panel starts hidden; UpdateHUD turns it on when a combo or a banked total needs
		// showing.
		m_ComboPanel.SetActive(false);
	}

	/// <summary>
	/// Per-frame driver. It hides the whole combo root while a top mini dialog is open, counts the
	/// combo and bank timers down by fTimeStep, ends the combo when its timer drops below zero,
	/// then refreshes the HUD.
	/// </summary>
	public void Update(float fTimeStep)
	{
		bool bEnableComboHUD = !Gameplay.GetInstance().GetHUD().IsTopMiniDialogActive();

		// SetActive is called only when the state differs, so the root is not toggled every frame.
		if (m_ComboRoot.activeInHierarchy != bEnableComboHUD)
		{
			m_ComboRoot.SetActive(bEnableComboHUD);
		}

		// An empty combo has no timer to run, so the countdown is skipped.
		if (m_CurrentCombo.Count > 0)
		{
			m_fComboTimer -= fTimeStep;
			// The test is strictly below zero, so a timer landing exactly on 0 ends one frame
			// later.
			if (m_fComboTimer < 0)
			{
				EndCombo();
			}
		}

		if (m_fComboBankTimer > 0)
		{
			m_fComboBankTimer -= fTimeStep;
		}

		UpdateHUD();
	}

	/// <summary>
	/// Banks the running combo if it was a real combo, then clears it. A single element with count
	/// 1 is not banked here, because AddComboAction already added its score when the element was
	/// created.
	/// </summary>
	public void EndCombo()
	{
		// Same test as bComboActive in AddComboAction: two or more elements, or one element
		// repeated.
		if (m_CurrentCombo.Count > 1
		    || (m_CurrentCombo.Count > 0 && m_CurrentCombo[0].m_iCount > 1))
		{
			// Award sound tier by multiplier: 7 or more plays the third sound, 4 to 6 the second,
			// anything lower the first.
			if( m_iCurrentComboMultiplier > 6 )
			{
				SoundManager.Play( SoundManager.ESound.Combo_Award3 );
			}
			else if( m_iCurrentComboMultiplier > 3 )
			{	
				SoundManager.Play( SoundManager.ESound.Combo_Award2 );
			}
			else
			{
				SoundManager.Play( SoundManager.ESound.Combo_Award1 );
			}
			
			// Adds the multiplied per-category scores. These already have the first element's unit
			// score taken off, because that part was banked when the combo started.
			for (int iScoreCat = 0; iScoreCat < 3; ++iScoreCat)
			{
				ScoreData.GetInstance().AddScore(m_aCurrentComboScore[iScoreCat], (EScoreCategory)iScoreCat);
			}
			
			// RegisterCombo gets the raw score and the multiplier, not the category totals.
			ScoreData.GetInstance().RegisterCombo(m_iCurrentComboScore, m_iCurrentComboMultiplier);
			// Only the raw score is reset here. The per-category array and the multiplier are
			// rebuilt by the next AddComboAction.
			m_iCurrentComboScore = 0;
			// Starts the banking display, which UpdateHUD shows for c_fComboBankTime seconds.
			m_fComboBankTimer = c_fComboBankTime;
			m_bJustBanked = true;

			// Runs while m_iCurrentComboMultiplier still holds the banked combo's value.
			TestComboAchievements();
		}

		// The combo is cleared whether or not anything was banked, and the timer is zeroed so
		// Update stops counting.
		m_CurrentCombo.Clear();
		m_fComboTimer = 0;
	}

	/// <summary>
	/// Ends the combo the same way a timeout does, banking it if it qualifies.
	/// </summary>
	public void DropCombo()
	{
		EndCombo();
	}

	/// <summary>
	/// Records the action, then spawns a HUD floater with the action's display name at vPos when
	/// its definition asks for one. A CoinPickup still gets its floater even though it adds no
	/// element.
	/// </summary>
	public void AddComboAction(EComboAction eAction, Vector3 vPos, int iScore = -1)
	{
		AddComboAction(eAction, iScore);
		ComboActionDef comboAction = m_aComboActionDefs[(int)eAction];
		if (comboAction != null)
		{
			if (comboAction.m_bShowFloater)
			{
				Gameplay.GetInstance().GetHUD().SpawnScoreFloater(vPos, comboAction.m_strDisplayName, EScoreFloaterType.Normal);
			}
		}
	}

	/// <summary>
	/// Sets the window length to the base time times the current weapon's combo extend modifier;
	/// with no player or no weapon, the previous length is kept. For example, a modifier of 1.5
	/// gives 2.5 × 1.5 = 3.75 s.
	/// </summary>
	private void CalcComboTimerDuration()
	{
		Player player = Gameplay.GetInstance().GetPlayer();
		if (player != null)
		{
			Weapon currentWeapon = player.GetWeapon();

			if(currentWeapon != null)
			{
				m_fComboTimerDuration = c_fBaseComboTimer * currentWeapon.GetComboExtendModifier();
			}
		}
	}

	/// <summary>
	/// Adds one action to the running combo and recomputes the multiplier, scores and text. An
	/// iScore below zero means the definition's default score is used. The first action of a combo
	/// is banked at once at face value; later actions only change the pending totals that EndCombo
	/// banks.
	/// </summary>
	public void AddComboAction(EComboAction eAction, int iScore = -1)
	{
		ComboActionDef comboAction = m_aComboActionDefs[(int)eAction];

		// Coin pickups never become elements. They only extend a combo that is already running,
		// and they return before any totals are recomputed.
		if (eAction == EComboAction.CoinPickup)
		{
			if (m_fComboTimer > 0)
			{
				CalcComboTimerDuration();
				// Adds the definition's timer increase times the window length, capped at the full
				// window. With a 2.5 s window, a factor of 1 always refills it, while 0.25 adds
				// 0.625 s.
				m_fComboTimer = Mathf.Min(m_fComboTimer + comboAction.m_fIncreaseTimer * m_fComboTimerDuration, m_fComboTimerDuration);
			}
			return;
		}
		else
		{
			//If we already have a combo element of the same type, and this action is pluralized, add to that element
			if (comboAction != null)
			{
				ComboElement currElement = null;
				if (m_CurrentCombo.Count > 0)
				{
					// Only the last element is a merge candidate.
					currElement = m_CurrentCombo[m_CurrentCombo.Count - 1];
				}
				if (iScore < 0)
				{
					iScore = comboAction.m_iScore;
				}

				// Merging adds this action's score to the element's running total, so the element
				// score is the sum of every merged action's score.
				if (currElement != null
				    && currElement.m_eAction == eAction && comboAction.m_bCanPluralise)
				{
					++currElement.m_iCount;
					// m_fTime records the timer value before this action extends it.
					currElement.m_fTime = m_fComboTimer;
					currElement.m_iScore += iScore;
				}
				else
				{
					ComboElement newCombo = new ComboElement();

					newCombo.m_eAction = eAction;
					newCombo.m_fTime = m_fComboTimer;
					newCombo.m_iCount = 1;
					newCombo.m_iScore = iScore;
					m_CurrentCombo.Add(newCombo);
				}

				//Singleton combos can never expand beyond their single set point award, so bank them immediately
				if (m_CurrentCombo.Count == 1 && m_CurrentCombo[0].m_iCount == 1)
				{
					// Banks this first action now, unmultiplied, into its own category. The
					// per-category totals later subtract it again so that EndCombo does not count
					// it twice.
					ScoreData.GetInstance().AddScore(iScore, comboAction.m_eScoreCategory);

					// With combos locked out, every action is banked alone and the list is
					// cleared. A combo never forms, and the timer, totals and HUD are left
					// untouched.
					if (GameDataPlayer.IsLockedOut(EPlayerLockouts.Combos))
					{
						//Clear the combo
						m_CurrentCombo.Clear();
						return;
					}
				}

				// The window length is recomputed before every timer refresh, so a weapon change
				// takes effect on the next action.
				CalcComboTimerDuration();
				m_fComboTimer = Mathf.Min(m_fComboTimer + comboAction.m_fIncreaseTimer * m_fComboTimerDuration, m_fComboTimerDuration);
			}
		}

		// Decides whether the combo now counts as a real one, before the totals are rebuilt; the
		// HUD strings are refreshed only in that case.
		bool bComboActive = (m_CurrentCombo.Count > 1 ||
		                     (m_CurrentCombo.Count == 1 && m_CurrentCombo[(0)].m_iCount > 1));

		//Recalc the values for the current combo
		m_iCurrentComboMultiplier = 0;
		// Each merged repeat of a multiplier-raising action counts once. Two of one such action
		// plus one of another give 3.
		for (int iActionIndex = 0; iActionIndex < m_CurrentCombo.Count; ++iActionIndex)
		{
			ComboElement currElem = m_CurrentCombo[iActionIndex];
			if (m_aComboActionDefs[(int)currElem.m_eAction].m_bMultiplierInc)
			{
				m_iCurrentComboMultiplier += currElem.m_iCount;
			}
		}
		int iMaxMultiplier = GameData.GetInstance().GetPlayerData().GetMaxScoreMultiplier();
		// Clamped to at least 1, then to the player's maximum. The upper clamp runs last, so it
		// wins if that maximum is below 1.
		if(m_iCurrentComboMultiplier < 1)
		{
			m_iCurrentComboMultiplier = 1;
		}

		if (m_iCurrentComboMultiplier > iMaxMultiplier)
			m_iCurrentComboMultiplier = iMaxMultiplier;

		//Recalc the combo scores
		for (int iScoreCat = 0; iScoreCat < 3; ++iScoreCat)
		{
			// Totals are rebuilt from scratch on every action rather than updated step by step.
			m_aCurrentComboScore[iScoreCat] = 0;
		}
		m_iCurrentComboScore = 0;

		for (int iActionIndex = 0; iActionIndex < m_CurrentCombo.Count; ++iActionIndex)
		{
			ComboElement currAction = m_CurrentCombo[iActionIndex];
			m_iCurrentComboScore += currAction.m_iScore;
			comboAction = m_aComboActionDefs[(int)currAction.m_eAction];
			// Each element's full score is multiplied into its category, while the raw total stays
			// unmultiplied.
			m_aCurrentComboScore[(int)comboAction.m_eScoreCategory] += currAction.m_iScore * m_iCurrentComboMultiplier;
		}

		//Take off the first score bonus - it makes no sense to multiply that by the combo multiplier.
		int iFirstScoreBonus = m_CurrentCombo[0].m_iScore / m_CurrentCombo[0].m_iCount;
		m_aCurrentComboScore[(int)m_aComboActionDefs[(int)m_CurrentCombo[0].m_eAction].m_eScoreCategory] -= iFirstScoreBonus;

		//Update the combo text
		if (bComboActive)
		{
			// Colour tags in the text: the highlight colour for names, switched to white for each
			// plus sign.
			m_strComboText = "[FAA314]";

			// Only the last six elements are listed. With eight elements, iFirstElem is 2 and the
			// text starts with an ellipsis, then shows elements 2 to 7.
			const int c_iMaxComboElements = 6;
			int iFirstElem = 0;
			if (m_CurrentCombo.Count > c_iMaxComboElements)
			{
				iFirstElem = m_CurrentCombo.Count - c_iMaxComboElements;
				m_strComboText += "... [FFFFFF]+[FAA314] ";
			}

			for (int iActionIndex = iFirstElem; iActionIndex < m_CurrentCombo.Count; ++iActionIndex)
			{
				if (iActionIndex >= iFirstElem)
				{
					if (iActionIndex > iFirstElem)
					{
						m_strComboText += " [FFFFFF]+[FAA314] ";
					}
					ComboElement currAction = m_CurrentCombo[iActionIndex];
					comboAction = m_aComboActionDefs[(int)currAction.m_eAction];
					// Merged elements show as the count plus the plural name; single ones show the
					// plain display name.
					if (currAction.m_iCount > 1)
					{
						m_strComboText = string.Format("{0}{1} {2}", m_strComboText, currAction.m_iCount, comboAction.m_strDisplayNamePlural);
					}
					else
					{
						m_strComboText = string.Format("{0}{1}", m_strComboText, comboAction.m_strDisplayName);
					}
				}
			}
			// Grouped thousands format, so 12345 shows as 12,345 under a culture that uses commas.
			m_strComboScore = string.Format("{0:#,0}", m_iCurrentComboScore);
			// The displayed total is the raw score times the multiplier. This equals what the
			// player ends up with once the first action's immediate banking is included.
			m_strTotalScore = string.Format("{0:#,0}", m_iCurrentComboScore * m_iCurrentComboMultiplier);
			// Tells UpdateHUD to rebuild the box on its next call.
			m_bComboExtended = true;
		}
	}

	/// <summary>
	/// Draws one of three states each frame: the banked total while the bank timer runs, the
	/// running combo while the combo timer runs, and otherwise a hidden panel. The bank display
	/// takes priority, so the running combo's layout is rebuilt only after the bank timer has run
	/// out.
	/// </summary>
	private void UpdateHUD()
	{
		//Update the combo HUD
		if (m_fComboBankTimer > 0)
		{
			NGUITools.SetActive(m_ComboPanel.gameObject, true);
			NGUITools.SetActive(m_CurrentScoreLabel.gameObject, false);
			NGUITools.SetActive(m_TotalScoreLabel.gameObject, true);
			NGUITools.SetActive(m_ComboTimerSprite.gameObject, false);
			if (m_bJustBanked)
			{
				m_bJustBanked = false;
				m_TotalScoreTweener.Reset();
				m_TotalScoreTweener.Play(true);
				if (m_ComboPanel.activeInHierarchy)
				{
					m_TotalScoreParticles.Play();
				}
			}
			// Fades the whole panel over the last 0.3 s; with 0.15 s left, alpha is 0.5.
			if (m_fComboBankTimer < 0.3f)
			{
				float fAlpha = m_fComboBankTimer / 0.3f;
				m_ComboPanelPanel.alpha = fAlpha;
			}
		}
		else if (m_fComboTimer > 0)
		{
			// Layout and label text are rebuilt only after a change reported by AddComboAction.
			// The alpha is reset to 1 here because a previous banking fade may have lowered it.
			if (m_bComboExtended)
			{
				m_bComboExtended = false;
				m_ComboPanelPanel.alpha = 1.0f;
				NGUITools.SetActive(m_ComboPanel.gameObject, true);
				NGUITools.SetActive(m_CurrentScoreLabel.gameObject, true);
				NGUITools.SetActive(m_TotalScoreLabel.gameObject, false);
				NGUITools.SetActive(m_ComboTimerSprite.gameObject, true);

				m_ComboTextLabel.color = Color.white;
				m_ComboTextLabel.text = m_strComboText;
				m_CurrentScoreLabel.text = m_strComboScore;
				m_TotalScoreLabel.text = m_strTotalScore;

				Vector3 vComboTextSize = m_ComboTextLabel.printedSize;
				// Converts the label's printed size into the box sprite's units using the ratio of
				// their x scales, then pads by 48 in width and 24 in height.
				float fBoxUnitsToComboUnits = m_ComboTextLabel.transform.localScale.x / m_ComboBoxSprite.transform.localScale.x;
				m_ComboBoxSprite.width = (int)(vComboTextSize.x * fBoxUnitsToComboUnits + 48);
				m_ComboBoxSprite.height = (int)(vComboTextSize.y * fBoxUnitsToComboUnits + 24);

				//Position current score
				Vector3 vPosition = m_CurrentScoreLabel.transform.localPosition;
				vPosition.x = 0;
				// Places the total-score label below the box: half the padded text height in the
				// label's scale, then 28 units lower. The same y is reused for the current-score
				// label and the timer sprite.
				vPosition.y = -(vComboTextSize.y + 24) * 0.5f * m_ComboTextLabel.transform.localScale.y + -28;
				m_TotalScoreLabel.transform.localPosition = vPosition;

				Vector3 vCurrentScoreSize = m_CurrentScoreLabel.printedSize;
				float fScoreWidth = vCurrentScoreSize.x;
				// Centres the current score and the timer sprite as a pair. The span is the score
				// width plus 50; the score sits at the left edge of the span and the sprite at the
				// right edge.
				float fSpriteWidth = (fScoreWidth + 50);
				vPosition.x = -fSpriteWidth * 0.5f + fScoreWidth * 0.5f;
				m_CurrentScoreLabel.transform.localPosition = vPosition;
				vPosition.x = fSpriteWidth * 0.5f;
				m_ComboTimerSprite.transform.localPosition = vPosition;

				m_MultiplierLabel.text = string.Format("x{0}", m_iCurrentComboMultiplier);

				m_ComboPanel.SetActive(true);
				m_CurrentScoreTweener.Reset();
				m_CurrentScoreTweener.Play(true);
			}

			// Runs every frame while the combo is live, draining the timer sprite's fill from 1
			// toward 0 as the window elapses.
			m_ComboTimerSprite.fillAmount = m_fComboTimer / m_fComboTimerDuration;
		}
		else if (m_ComboPanel.activeInHierarchy)
		{
			// Reached only while the panel is still shown, so the hiding happens once.
			NGUITools.SetActive(m_ComboPanel.gameObject, false);
			NGUITools.SetActive(m_CurrentScoreLabel.gameObject, false);
			NGUITools.SetActive(m_TotalScoreLabel.gameObject, false);
			NGUITools.SetActive(m_ComboTimerSprite.gameObject, false);
		}
	}

	/// <summary>
	/// Unlocks achievements from the banked multiplier at thresholds of 3, 6 and 8. The checks are
	/// independent, so a multiplier of 8 unlocks all three.
	/// </summary>
	private void TestComboAchievements()
	{
		// Good
		if (m_iCurrentComboMultiplier >= 3)
		{
			((Achievement_Binary)PTAchievements.GetInstance().GetAchievement("Achievement_GoodCombo")).Unlock();
		}

		// Great
		if (m_iCurrentComboMultiplier >= 6)
		{
			((Achievement_Binary)PTAchievements.GetInstance().GetAchievement("Achievement_GreatCombo")).Unlock();
		}

		// Masterful
		if (m_iCurrentComboMultiplier >= 8)
		{
			((Achievement_Binary)PTAchievements.GetInstance().GetAchievement("Achievement_MasterfulCombo")).Unlock();
		}
	}
}
