/*
 * Runs the global info bar showing energy, XP, rank, level, stars and currencies. The instance
 * registers in Awake and is reached through GetInstance. Show and Hide tween the bar and set which
 * buttons are usable, and Update refreshes every display each frame. Energy follows one of three
 * paths: a refill animation, a per-segment use animation, or a direct sync with the energy data.
 * XP and currency values animate towards their real values, and the display locks freeze them.
 * Cached values start at -1 so the first Update writes every label.
 */
using UnityEngine;

public class PTGlobalInfoBar : MonoBehaviour
{
	
	protected static PTGlobalInfoBar s_Instance = null;
	
	public GameObject m_RootObject;
	public UIButton m_BackButton;
	public UIButton m_EnergyButton;
	public UIButton m_BuyButton;
    public UISprite m_BuyButtonGlow;

	public UISprite m_EnergyFill;
	public UISprite m_EnergyBG;

    public UISprite m_EnergySegmentsLocked;

	public UITweener[] m_Tweeners;
	
	public PTUISegmentedStaminaBar m_EnergyBar;
	
	public UILabel m_XPBarText; // xp from level
	public UIProgressBar m_XPBar;
	public UILabel m_RankLabel;
	public UILabel m_LevelLabel;
	
	public UICurrencyValue m_CashValue;
	public UICurrencyValue m_GoldValue;
	public UICurrencyValue m_ModsValue;
	
	public UILabel m_StarsValue;
	
	public GameObject m_EnergyUsedEffectTemplate;
	
	/// <summary>
	/// -1 cannot match a real value, which forces the first update of each display.
	/// </summary>
	protected int m_iCurrXP = -1;
	protected int m_iCurrStars = -1;
	protected int m_iCurrCash = -1;
	protected int m_iCurrGold = -1;
	protected int m_iCurrMods = -1;
	
	/// <summary>
	/// Set by a non-immediate Hide; Update deactivates finished tweens until none are still
	/// running.
	/// </summary>
	protected bool m_bTweeningOut;
	protected bool m_bBuyButtonEnabled = true;
	protected bool m_bBackButtonEnabled = true;
    protected bool m_bEnergyButtonEnabled = true;
    protected bool m_bCurrencyDisplayLocked;
    protected bool m_bStarsDisplayLocked;
	protected bool m_bXPDisplayLocked;
	/// <summary>
	/// True from a Show after being hidden until the end of the next Update, making XP and
	/// currencies jump straight to their values.
	/// </summary>
	protected bool m_bDontAnimateValues;
	protected bool m_bShow;
	
	protected float m_fTimeStep;
	
	/// <summary>
	/// Counts down from 1 to 0 over one second while the XP display moves from m_iStartXP to
	/// m_iTargetXP.
	/// </summary>
	protected float m_fXPLerpTimer;
	protected int m_iStartXP;
	protected int m_iTargetXP;
	
	/// <summary>
	/// Highlight count and energy actually drawn, which can lag the requested m_iHighlightedEnergy
	/// and real energy during the use animation.
	/// </summary>
	protected int m_iCurrHighlightedEnergy = -1;
	protected int m_iCurrEnergy = -1;
    protected int m_iHighlightedEnergy;
	
	/// <summary>
	/// Runs 0..1 at 1.5 per second and drives the sine tint pulse.
	/// </summary>
	protected float m_fEnergyPulseTimer;
	
	/// <summary>
	/// Segments still to animate; m_fAnimateEnergyUseTimer runs from 1 down for the current one.
	/// </summary>
	protected int m_iAnimateEnergyUseCounter;
	protected float m_fAnimateEnergyUseTimer;

    public GameObject m_EnergyRefilledEffectTemp;
    protected bool m_bAnimatingRefill;
    protected float m_fRefillAnimTimer;
    /// <summary>
    /// Seconds between refill effects, one per segment.
    /// </summary>
    private float m_fRefillAnimDelayer = 0.1f;
    private int m_iCurrentAnimSegment = 0;

	void Awake()
	{
		DebugUtil.Assert(s_Instance == null, "GlobalInfoBar already loaded!");
		
		s_Instance = this;
	}
	
	public static PTGlobalInfoBar GetInstance()
	{
		return s_Instance;
	}
	
    public void Show(bool bInfoBackButton = false, bool bInfoBuyButton = false, bool bImmediate = false, bool bInfoEnergyButtonEnabled = true)
    {
        m_RootObject.SetActive(true);

        m_bBuyButtonEnabled = bInfoBuyButton;
        m_bBackButtonEnabled = bInfoBackButton;
        m_bEnergyButtonEnabled = bInfoEnergyButtonEnabled;

        // Only on a hidden-to-shown change: values snap and any running XP lerp is cancelled.
        if(!m_bShow) {
			m_bDontAnimateValues = true;
			m_fXPLerpTimer = 0;
			m_bShow = true;
		}

        // Button flags from this call are kept so EnableControls can restore them.
        UpdateButtonStates(m_bBackButtonEnabled, m_bBuyButtonEnabled, m_bEnergyButtonEnabled);

        foreach(UITweener tween in m_Tweeners)
        {
			tween.gameObject.SetActive(true);
            tween.Play(true);
            // Skip jumps the tween to its end so the bar appears without animating.
            if(bImmediate)
                tween.Skip();
        }
    }

    public void Hide(bool bImmediate = false)
	{
        m_bShow = false;
		
        foreach(UITweener tween in m_Tweeners)
        {
            // Immediate hiding resets each tween to its start and deactivates its object at once.
            if (bImmediate)
			{
                tween.Play(true);
                tween.Reset();
				tween.gameObject.SetActive(false);
            }
            else
			{
				// Deactivation is left to Update once each reversed tween stops.
				m_bTweeningOut = true;
                tween.Play(false);
			}
        }
    }

    public bool IsVisible()
    {
        return m_bShow;
    }
	
	/// <summary>
	/// A count of zero or less leaves both values at zero, so no animation runs.
	/// </summary>
	public void AnimateEnergyUse(int iEnergyConsumed = 1)
	{
		m_iAnimateEnergyUseCounter = iEnergyConsumed;
		
		m_fAnimateEnergyUseTimer = iEnergyConsumed > 0 ? 1f : 0f;
		
	}

    public void AnimateEnergyRefill()
    {
        m_bAnimatingRefill = true;
    }

	/// <summary>
	/// True while a use animation has segments or time left, or a refill is playing.
	/// </summary>
	public bool IsAnimating() {
        return (m_iAnimateEnergyUseCounter > 0 || m_fAnimateEnergyUseTimer > 0 || m_bAnimatingRefill);
	}

    private void UpdateButtonStates(bool bBackEnabled, bool bBuyEnabled, bool bEnergyEnabled)
    {
        if (m_BackButton != null)
        {
            m_BackButton.isEnabled = bBackEnabled;
        }

        if (m_BuyButton != null)
        {
            m_BuyButton.isEnabled = bBuyEnabled;
            // The glow is assumed assigned whenever the buy button is.
            m_BuyButtonGlow.gameObject.SetActive(bBuyEnabled);
        }

        if (m_EnergyButton != null)
        {
            m_EnergyButton.isEnabled = bEnergyEnabled;
        }
    }

    public void DisableControls()
	{
        // Skipped when the bar is inactive; EnableControls restores the flags from the last Show.
        if(m_RootObject.activeInHierarchy)
            UpdateButtonStates(false, false, false);
	}

    public void EnableControls()
	{
        if(m_RootObject.activeInHierarchy)
            UpdateButtonStates(m_bBackButtonEnabled, m_bBuyButtonEnabled, m_bEnergyButtonEnabled);
    }

    public void SetCurrencyDisplayLocked(bool bLocked)
    {
        m_bCurrencyDisplayLocked = bLocked;
    }
	
	public void SetStarsDisplayLocked(bool bLocked) {
        m_bStarsDisplayLocked = bLocked;
	}
	
	public void SetXPDisplayLocked(bool bLocked) {
		m_bXPDisplayLocked = bLocked;
	}

    public void SetHighlightedEnergy(int iVal)
    {
        m_iHighlightedEnergy = iVal;
    }
	
	void Update() {
		// NGUI's real-time delta, so the animations keep running when the time scale is zero.
		m_fTimeStep = RealTime.deltaTime;
		
		m_fEnergyPulseTimer += m_fTimeStep*1.5f;
		if(m_fEnergyPulseTimer > 1f)
			m_fEnergyPulseTimer -= 1f;
		
		if(m_bTweeningOut)
		{
			int iNumActiveTweens = 0;
			foreach(UITweener tween in m_Tweeners)
			{
				if(tween.enabled == true)
				{
					iNumActiveTweens++;
				}
				else
				{
					tween.gameObject.SetActive(false);
				}
			}
			
			if(iNumActiveTweens == 0)
			{
				m_bTweeningOut = false;
			}
		}

        // While a refill plays, UpdateEnergy is skipped, so the bar, fill icon and pulse tint are
        // not updated.
        if (m_bAnimatingRefill)
        {
            PlayRefillAnimation();
        }
        else
        {
            UpdateEnergy();
        }

		
		UpdateXP();
		UpdateStars();
		UpdateCurrencies();
		
		// Cleared after all displays are updated, so a snap lasts exactly one frame.
		m_bDontAnimateValues = false;
	}
	private void UpdateEnergy()
	{
        if (m_EnergyBar != null)
        {
            Energy energy = GameData.GetInstance().GetEnergy();
            int iActualEnergy = energy.GetCurrentEnergy();
            if (m_bAnimatingRefill == false)
            {


                // Work is done only when energy or the highlight changed or a use animation is
                // running.
                if (m_iHighlightedEnergy != m_iCurrHighlightedEnergy || iActualEnergy != m_iCurrEnergy || m_iAnimateEnergyUseCounter > 0)
                {
                    if (m_iAnimateEnergyUseCounter > 0) // if we're in our anim
                    {
                        float fTimer = m_fAnimateEnergyUseTimer;

                        // The timer falls at 1.5 per second and crosses 0.9 after about 0.07 s. At
                        // that moment one segment drops and an effect spawns at the emptied
                        // segment: energy 5 becomes 4 with the effect at GetSegmentX(5).
                        m_fAnimateEnergyUseTimer -= m_fTimeStep * 1.5f;
                        if (m_fAnimateEnergyUseTimer < 0.9f && fTimer >= 0.9f)
                        {
                            m_iCurrEnergy = Mathf.Max(0, m_iCurrEnergy - 1);
                            m_EnergyBar.fillAmount = m_iCurrEnergy;

                            m_iHighlightedEnergy = Mathf.Max(0, m_iHighlightedEnergy - 1);
                            m_iCurrHighlightedEnergy = m_iHighlightedEnergy;
                            m_EnergyBar.numHighlighted = m_iCurrHighlightedEnergy;

                            GameObject effect = Instantiate(m_EnergyUsedEffectTemplate) as GameObject;
                            SceneUtil.ParentPreservingLocalTransform(effect, m_EnergyUsedEffectTemplate.transform.parent);

                            float fX = m_EnergyBar.GetSegmentX(m_iCurrEnergy + 1);
                            SceneUtil.SetX(effect, fX - 2);

                            NGUITools.SetActive(effect, true);
                        }

                        // A segment ends at 0, or at 0.6 when more remain. The first of several
                        // segments takes about 0.27 s instead of 0.67 s, and only the last runs to
                        // zero.
                        if (m_fAnimateEnergyUseTimer <= 0 || (m_iAnimateEnergyUseCounter > 1 && m_fAnimateEnergyUseTimer <= 0.6f))
                        {
                            m_iAnimateEnergyUseCounter--;

                            if (m_iAnimateEnergyUseCounter > 0)
                                m_fAnimateEnergyUseTimer = 1f;
                        }
                    }
                    else
                    {
                        // With no animation, the drawn values jump to the real ones.
                        m_iCurrEnergy = iActualEnergy;
                        m_iCurrHighlightedEnergy = m_iHighlightedEnergy;
                    }
                }

                m_EnergyBar.numSegments = energy.GetSAMaxEnergy();
                m_EnergyBar.fillAmount = m_iCurrEnergy;

                m_EnergyFill.spriteName = m_iCurrEnergy == 0 ? "StaminaBar_Icon_Depleted_Full" : "StaminaBar_IconFull";
                m_EnergyBG.spriteName = m_iCurrEnergy == 0 ? "StaminaBar_Icon_Depleted" : "StaminaBar_IconEmpty";

                if(GameData.GetInstance().VipLevel() != 0)
                {
                    // Width is 84 - 24 times the VIP level: level 1 gives 60, level 2 gives 36,
                    // level 3 gives 12.
                    m_EnergySegmentsLocked.width =  (72 - (GameData.GetInstance().VipLevel() * 12) - ((GameData.GetInstance().VipLevel() - 1) * 12));
                }
                else
                {
                    m_EnergySegmentsLocked.width = 72;
                }

                // A highlight larger than the drawn energy is not shown at all.
                if (m_iCurrHighlightedEnergy <= m_iCurrEnergy)
                {
                    m_EnergyBar.numHighlighted = m_iCurrHighlightedEnergy;
                }
                else
                {
                    m_EnergyBar.numHighlighted = 0;
                }
            }
            m_EnergyFill.fillAmount = energy.GetSegmentFillPercentage();
        }

        // fUp swings 0..1 once per pulse cycle, about 0.67 s, blending the tint between white and
        // pale blue.
        float fUp = 0.5f + (Mathf.Sin(m_fEnergyPulseTimer * 2 * Mathf.PI) * 0.5f);

        Color EmptyColor = new Color(0.75f,0.75f,1f);

        Color PulseColor = Color.Lerp(Color.white,EmptyColor,fUp);

		if (m_EnergyBar != null)
			m_EnergyBar.availableTint = PulseColor;


	}

    /// <summary>
    /// Every 0.1 s an effect spawns at the next segment until the count reaches GetMaxEnergy; with
    /// 5 segments that takes about 0.5 s. The counters then reset for the next refill.
    /// </summary>
    private void PlayRefillAnimation()
    {
        m_fRefillAnimTimer += m_fTimeStep;

        if (m_fRefillAnimTimer >= m_fRefillAnimDelayer)
        {
            m_fRefillAnimTimer = 0;
            //instantiate a new particle effect here
            m_iCurrentAnimSegment++;
            GameObject effect = Instantiate(m_EnergyRefilledEffectTemp) as GameObject;

            SceneUtil.ParentPreservingLocalTransform(effect, m_EnergyRefilledEffectTemp.transform.parent);

            float fX = m_EnergyBar.GetSegmentX(m_iCurrentAnimSegment);
            SceneUtil.SetX(effect, fX - 4);

            NGUITools.SetActive(effect, true);
        }

        m_bAnimatingRefill = m_iCurrentAnimSegment < GameData.GetInstance().GetEnergy().GetMaxEnergy();
        if (m_bAnimatingRefill == false)
        {
            m_fRefillAnimTimer = 0;
            m_iCurrentAnimSegment = 0;
        }
    }
	
	/// <summary>
	/// A new XP value starts a one-second smoothstepped count. If XP changes again mid-count, the
	/// old target is finished first and a new count starts the frame after.
	/// </summary>
	private void UpdateXP()
	{
        if (m_bXPDisplayLocked == false)
        {
            GameDataPlayer Player = GameData.GetInstance().GetPlayerData();
            int iRealXP = Player.GetCumulativeXP();

            if (iRealXP != m_iCurrXP)
            {
                if (m_fXPLerpTimer > 0)
                {
                    m_fXPLerpTimer = Mathf.Max(0, m_fXPLerpTimer - m_fTimeStep);
                    if (m_fXPLerpTimer <= 0)
                    {
                        m_iCurrXP = m_iTargetXP;
                        m_fXPLerpTimer = 0;
                    }
                    else
                    {
                        // The timer runs from 1 to 0, so the arguments are target then start:
                        // start 100, target 200 and timer 0.5 give 150.
                        m_iCurrXP = (int)Mathf.Lerp(m_iTargetXP, m_iStartXP, Mathf.SmoothStep(0, 1, m_fXPLerpTimer));
                    }
                }
                else if (m_bDontAnimateValues == true)
                {
                    m_iCurrXP = iRealXP;
                }
                else
                {
                    m_fXPLerpTimer = 1;
                    m_iTargetXP = iRealXP;
                    m_iStartXP = m_iCurrXP;
                }
				
				// The level is zero-based here, hence the +1 for rank and label.
				int iLevel = Player.GetLevelFromXP(m_iCurrXP);
				
				m_RankLabel.text = Player.GetRankString(iLevel+1).ToUpper();
				m_LevelLabel.text = (iLevel+1).ToString();
                m_XPBarText.text = Player.GetXPBarStringFromXP(m_iCurrXP);
                m_XPBar.value = Player.GetXPBarFillAmountFromXP(m_iCurrXP);
            }
        }
	}
	
	private void UpdateStars()
	{
		if(m_bStarsDisplayLocked == false)
		{
			int iStars = GameData.GetInstance().GetTotalCurrentStars();
			if(m_iCurrStars != iStars)
			{
				m_StarsValue.text = iStars.ToString();
                m_iCurrStars = iStars;
			}
		}
	}
	
	private void UpdateCurrencies()
	{
        if (m_bCurrencyDisplayLocked == false)
        {
            GameDataPlayer Player = GameData.GetInstance().GetPlayerData();
	
            int iCash = Player.GetCurrentCurrency(ECurrencyType.Cash);
            if (m_iCurrCash != iCash)
            {
                // Cash shows the counted value; gold and mod points below pass the real amount to
                // the label while their cached value counts towards it.
                m_iCurrCash = CountTowards(m_iCurrCash, iCash);

                m_CashValue.SetValue(ECurrencyType.Cash, m_iCurrCash);
            }

            int iGold = Player.GetCurrentCurrency(ECurrencyType.Gold);
            if (m_iCurrGold != iGold)
            {
                m_iCurrGold = CountTowards(m_iCurrGold, iGold);
                m_GoldValue.SetValue(ECurrencyType.Gold, iGold);
            }

            int iMods = Player.GetCurrentCurrency(ECurrencyType.ModPoints);

            if (m_iCurrMods != iMods)
            {
                m_iCurrMods = CountTowards(m_iCurrMods, iMods);
                m_ModsValue.SetValue(ECurrencyType.ModPoints, iMods);
            }
        }
	}
	
	/// <summary>
	/// Per-second speed is Lerp(2d, 0.05d², 0.5) = d + 0.025d² for a gap d. A gap of 100 gives 350
	/// per second, about 5 per frame at 0.016 s. Each step moves at least 1 and never passes the
	/// target.
	/// </summary>
	private int CountTowards(int iCurr, int iTarget)
	{
		if(m_bDontAnimateValues)
		{
			return iTarget;
		}
	
		int iDelta = iTarget - iCurr;
		
		float fAbsDelta = Mathf.Abs(iDelta);
		
		fAbsDelta = Mathf.Lerp(fAbsDelta*2.0f, fAbsDelta*fAbsDelta*0.05f, 0.5f);
		
		float fNumTick = fAbsDelta*m_fTimeStep;
		
		if(iDelta < 0)
		{
			int iResult = Mathf.Min(-1,(int)(-fNumTick));
			return Mathf.Max(iCurr+iResult,iTarget);
		}
		else
		{
			int iResult = Mathf.Max(1, (int)(fNumTick));
			return Mathf.Min(iCurr+iResult,iTarget);
		}
	}
}
