/*
 * Drives one store entry for a weapon. SetWeapon stores the item, and RefreshLayout fills in the
 * sprite, name, description and power bar, then switches the sub-panels to match the weapon's
 * first matching state: challenge-locked, awaiting delivery, owned or purchasable. Update polls
 * the delivery timer every frame and keeps refreshing until the delivery panel closes. The button
 * handlers route to buying, delivering now, equipping, previewing or upgrading through the weapon
 * select and weapon details screens. A purchase stores the chosen currency in m_eCurrentCurrency
 * before asking for confirmation, and DeliverDialogCallback later charges with that stored
 * currency.
 */
using UnityEngine;
using System.Collections.Generic;

public class FrontEndWeaponPanel : MonoBehaviour
{
	public UISprite    m_WeaponSprite;
	public UILabel     m_WeaponName;
	public UILabel     m_WeaponDesc;

	public GameObject	m_PowerBarPanel;
	public UILabel		m_BasePower;
	public UILabel		m_MaxPower;
	public UISegmentedProgressBar	m_PowerBar;

	public GameObject	m_RankLockedPanel;
	public UILabel		m_RankLockedMessage;

	public GameObject	m_OwnedPanel;
	public GameObject    m_EquipButton;
	public GameObject    m_EquippedText;

	public GameObject	m_BuyPanel;
	public GameObject    m_BuyButtonSingle;
	public GameObject    m_BuyButton1;
	public GameObject    m_BuyButton2;
	public GameObject	m_PreviewButton;

	public UICurrencyValue m_CurrencySingle;
	public UICurrencyValue m_Currency1;
	public UICurrencyValue m_Currency2;

	public GameObject	 m_DeliveryPanel;
	public GameObject    m_DeliverNowButton;
	public UILabel       m_DeliveryTimer;
	public UICurrencyValue m_CurrencyDelivery;

	public GameObject	 m_ChallengeLockedPanel;
	public UILabel       m_ChallengeLockedChallenge;

	// System
	private GameDataStoreWeaponItem  m_Weapon;
	/// <summary>
	/// Currency chosen by the last purchase or delivery attempt; DeliverDialogCallback charges with
	/// it, so it must be set before that callback runs.
	/// </summary>
	private ECurrencyType m_eCurrentCurrency;

	/// <summary>
	/// Cached by RefreshLayout_Purchasable so AttemptBuyWeapon can redirect level-locked weapons to
	/// the preview instead of buying.
	/// </summary>
	private bool			 m_bLevelLocked;

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
		if (m_Weapon != null)
		{
			bool bAwaitingDelivery = m_Weapon.IsAwaitingDelivery();

			// check if delivery timer has expired
			if (bAwaitingDelivery || m_DeliveryPanel.activeInHierarchy)
			{
				// The panel-active half of the condition gives one extra pass after delivery
				// completes, so RefreshLayout swaps the delivery panel for the owned layout; on
				// the next frame both checks are false and nothing runs.
				if (bAwaitingDelivery)
				{
					m_Weapon.CheckIfDelivered();
				}

				RefreshLayout();

				// if delivered
				if (!m_Weapon.IsAwaitingDelivery())
				{
					// refresh other panels
					UIScreen_WeaponSelect.GetInstance().RefreshPanels();
				}
			}
		}
	}

	public void SetWeapon(GameDataStoreWeaponItem wpn)
	{
		m_Weapon = wpn;
		RefreshLayout();
	}

	public GameDataStoreWeaponItem GetWeapon()
	{
		return(m_Weapon);
	}

	public void RefreshLayout()
	{
		if (m_Weapon == null)
			return;

		m_WeaponSprite.spriteName	= m_Weapon.GetID();
		m_WeaponName.text	= m_Weapon.GetName().ToUpper();
		m_WeaponDesc.text	= string.Format( "\"{0}\"", m_Weapon.GetStoreDescription());

		m_Weapon.CalcUpgradedStats();

		m_BasePower.text = m_Weapon.GetBaseStat(EWeaponStat.FakePower).ToString();
		m_MaxPower.text = m_Weapon.GetMaxxedStat(EWeaponStat.FakePower).ToString();

		int numUpgradesInside = 0;
		int numUpgradesTotal = 0;
		m_Weapon.GetNumUpgrades(ref numUpgradesInside, ref numUpgradesTotal);
		// Keeps the bar at least one segment wide; with zero upgrades in total, the bar shows 1
		// segment with a fill of 0.
		if (numUpgradesTotal <= 0)
		{
			numUpgradesTotal = 1;
		}
		m_PowerBar.numSegments = numUpgradesTotal;
		m_PowerBar.fillAmount = numUpgradesInside;

		// The order sets precedence: a challenge lock hides delivery, ownership and purchase
		// states. If no check matches, panel visibility stays as the previous call left it.
		if (m_Weapon.IsChallengeLocked())
		{
			RefreshLayout_ChallengeLocked();
		}
		else if (m_Weapon.IsAwaitingDelivery())
		{
			RefreshLayout_AwaitingDelivery();
		}
		else if (m_Weapon.IsOwned())
		{
			RefreshLayout_Owned();
		}
		else if (m_Weapon.IsPurchasable() || m_Weapon.IsLevelLocked())
		{
			RefreshLayout_Purchasable();
		}
	}

	void RefreshLayout_ChallengeLocked()
	{
		// turn on whole panel, but just turn off other specific objects
		m_OwnedPanel.SetActive(false);
		m_BuyPanel.SetActive(false);
		m_DeliveryPanel.SetActive(false);
		m_PowerBarPanel.SetActive(false);
		m_ChallengeLockedPanel.SetActive(true);
		m_RankLockedPanel.SetActive(false);

		GameDataChallenge challenge = m_Weapon.GetLockedUntilChallenge();
		if (challenge != null)
		{
			m_ChallengeLockedChallenge.text	= string.Format( "'{0}'", challenge.GetName().ToUpper());
		}
	}

	public void RefreshLayout_Owned()
	{
		// turn on whole panel, but just turn off other specific objects
		m_OwnedPanel.SetActive(true);
		m_BuyPanel.SetActive(false);
		m_DeliveryPanel.SetActive(false);
		m_PowerBarPanel.SetActive(true);
		m_ChallengeLockedPanel.SetActive(false);
		m_RankLockedPanel.SetActive(false);

		// Equipped only when the player's active weapon for this weapon's class is this same item.
		bool bEquipped = (GameData.GetInstance().GetPlayerData().GetActiveWeapon( m_Weapon.GetWeaponClass() ) == m_Weapon);
		m_EquipButton.SetActive(!bEquipped);
		m_EquippedText.SetActive(bEquipped);
	}

	void RefreshLayout_AwaitingDelivery()
	{
		// turn on whole panel, but just turn off other specific objects
		m_OwnedPanel.SetActive(false);
		m_BuyPanel.SetActive(false);
		m_DeliveryPanel.SetActive(true);
		m_PowerBarPanel.SetActive(false);
		m_ChallengeLockedPanel.SetActive(false);
		m_RankLockedPanel.SetActive(false);
		
		// set up button to deliver now
		if (m_Weapon.GetDeliveryCharge(ECurrencyType.Gold) > 0)
		{
			m_CurrencyDelivery.SetValue(ECurrencyType.Gold, m_Weapon.GetDeliveryCharge(ECurrencyType.Gold));
			m_DeliverNowButton.SetActive(true);
		}
		else
		{
			// no additional cost
			m_DeliverNowButton.SetActive(false);
		}
		m_DeliveryTimer.text = m_Weapon.GetDeliveryTimerText();
	}

	void RefreshLayout_Purchasable()
	{
		// Level-locked weapons still show the buy panel, with prices greyed out, and the rank
		// message replaces the power bar.
		m_bLevelLocked = m_Weapon.IsLevelLocked();

		// turn on whole panel, but just turn off other specific objects
		m_OwnedPanel.SetActive(false);
		m_BuyPanel.SetActive(true);
		m_DeliveryPanel.SetActive(false);
		m_PowerBarPanel.SetActive(!m_bLevelLocked);
		m_RankLockedPanel.SetActive(m_bLevelLocked);
		m_ChallengeLockedPanel.SetActive(false);

		if (m_bLevelLocked)
		{
			m_RankLockedMessage.text	= string.Format( Text.Get("STR_WEAPONUI_UNLOCKEDATRANK"), m_Weapon.GetLockedUntilLevel() );
		}

		// count how many options we are given
		List<ECurrencyType>  lstCurrencyTypes = new List<ECurrencyType>();
		// Cash is added before Gold, so when both are allowed, button 1 shows Cash and button 2
		// shows Gold.
		if (m_Weapon.CanBuyWithCurrency(ECurrencyType.Cash))
		{
			lstCurrencyTypes.Add( ECurrencyType.Cash );
		}
		if (m_Weapon.CanBuyWithCurrency(ECurrencyType.Gold))
		{
			lstCurrencyTypes.Add( ECurrencyType.Gold );
		}

		// if we only have one currency, show single button
		if (lstCurrencyTypes.Count == 1)
		{
			m_CurrencySingle.SetValue( lstCurrencyTypes[0], m_Weapon.GetStorePrice(lstCurrencyTypes[0]) );
			
			m_BuyButtonSingle.SetActive(true);
			m_PreviewButton.SetActive(true);
			m_BuyButton1.SetActive(false);
			m_BuyButton2.SetActive(false);

			m_CurrencySingle.SetGreyedOut( m_bLevelLocked );
		}
		else if (lstCurrencyTypes.Count == 2)	// 2 currencies
		{
			m_Currency1.SetValue( lstCurrencyTypes[0], m_Weapon.GetStorePrice(lstCurrencyTypes[0]) );
			m_Currency2.SetValue( lstCurrencyTypes[1], m_Weapon.GetStorePrice(lstCurrencyTypes[1]) );
			
			m_BuyButtonSingle.SetActive(false);
			m_PreviewButton.SetActive(false);
			m_BuyButton1.SetActive(true);
			m_BuyButton2.SetActive(true);

			m_Currency1.SetGreyedOut( m_bLevelLocked );
			m_Currency2.SetGreyedOut( m_bLevelLocked );
		}
		else
		{
			// hide 
			m_BuyButtonSingle.SetActive(false);
			m_PreviewButton.SetActive(false);

			// shouldn't happen
			m_BuyButton1.SetActive(true);
			m_BuyButton2.SetActive(true);
		}
	}

	void AttemptBuyWeapon( ECurrencyType eCurr )
	{
		// Guards purchases of weapons that are still rank-locked, because their buy buttons stay
		// visible.
		if (m_bLevelLocked)
		{
			// same as hitting the info button on a level locked weapon
			InfoButtonPressed();
			return;
		}

		GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();

		// do we have the money?
		if (playerData.GetCurrentCurrency(eCurr) >= m_Weapon.GetStorePrice(eCurr))
		{
			// Remembered here because the confirmation dialog reports back later, not through this
			// call.
			m_eCurrentCurrency = eCurr;
			string strMessage = string.Format( Text.Get("STR_WEAPONUI_CONFIRMPURCHASEMESSAGE"), Text.Orange(), m_Weapon.GetName(), Text.White(), 
												Text.Currency( m_Weapon.GetStorePrice(eCurr), eCurr, true ) );
			UIScreen_WeaponDetails menu = UIScreen_WeaponDetails.GetInstance();
			menu.DoConfirmWeaponPurchase( m_Weapon, eCurr, Text.Get("STR_WEAPONUI_CONFIRMPURCHASE"), strMessage, this, false );
		}
		else
		{
			if (m_Weapon.GetStorePrice(eCurr) >= 800)
				PTPurchaseHelper.NotEnoughPrompt( eCurr, 700 );
			else
				PTPurchaseHelper.NotEnoughPrompt( eCurr, m_Weapon.GetStorePrice(eCurr) );
		}
	}

	public void DeliverButtonPressed()
	{
		GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
		// The delivery currency comes from the widget that RefreshLayout_AwaitingDelivery set to
		// Gold, which it does only when a Gold charge exists.
		ECurrencyType eCurr       = m_CurrencyDelivery.GetCurrency();

		// awaiting delivery?
		if (m_Weapon.IsAwaitingDelivery())
		{
			// do we have the money?
			if (playerData.GetCurrentCurrency(eCurr) >= m_Weapon.GetDeliveryCharge(eCurr))
			{
				m_eCurrentCurrency = eCurr;
				
				string strMessage = string.Format( Text.Get("STR_WEAPONUI_DELIVERPURCHASEMESSAGE"), Text.Orange(), m_Weapon.GetName(), Text.White(), 
				                                   Text.Currency( m_Weapon.GetDeliveryCharge(eCurr), eCurr, true ) );
				UIScreen_Dialog_MessageBox menu = UIScreen_Dialog_MessageBox.GetInstance();
				SoundManager.ESound eSound = (eCurr==ECurrencyType.Gold) ? SoundManager.ESound.UI_Button_PurchaseError : SoundManager.ESound.UI_Button_PurchaseError_Cash;
				menu.YesButtonPressed();
				DeliverDialogCallback(EMessageBoxResult.Yes);
			}
			else
			{
				PTPurchaseHelper.NotEnoughPrompt( eCurr, m_Weapon.GetDeliveryCharge(eCurr) );
			}
		}
	}

	void DeliverDialogCallback( EMessageBoxResult eRes )
	{
		if (eRes == EMessageBoxResult.Yes)
		{
			// if still awaiting delivery, then go ahead with delivery
			if (m_Weapon.IsAwaitingDelivery())
			{
				GameDataStore storeData = GameData.GetInstance().GetStoreData();
				storeData.DeliverItemNow( m_Weapon, m_eCurrentCurrency );		

				// whack it in it's place
				GameData.GetInstance().GetPlayerData().SetActiveWeapon(m_Weapon);
				// Saved straight away so the paid delivery and the newly active weapon persist.
				GameData.GetInstance().GetPlayerData().Save();
			}

			RefreshLayout();
		}
	}

	public void EquipButtonPressed()
	{
		UIScreen_WeaponSelect.GetInstance().EquipWeapon(m_Weapon);
	}

	public void UpgradeButtonPressed()
	{
		UIScreen_WeaponSelect.GetInstance().ShowWeaponDetails(m_Weapon);
	}

	public void InfoButtonPressed()
	{
		UIScreen_WeaponDetails menu = UIScreen_WeaponDetails.GetInstance();
		menu.DoPreviewWeapon(m_Weapon, false);
	}

	public void ImageButtonPressed()
	{
		// Tapping the image picks the action by state: delivery first, then preview for unowned or
		// challenge-locked weapons, otherwise the upgrade/details view.
		if (m_Weapon.IsAwaitingDelivery())
		{
			DeliverButtonPressed();
		}
		else if (!m_Weapon.IsOwned() || m_ChallengeLockedPanel.activeInHierarchy)			// or challenge locked
		{
			InfoButtonPressed();
		}
		else
		{
			UpgradeButtonPressed();
		}
	}

	public void Buy1ButtonPressed()
	{
		AttemptBuyWeapon( m_Currency1.GetCurrency() );
	}

	public void Buy2ButtonPressed()
	{
		AttemptBuyWeapon( m_Currency2.GetCurrency() );
	}

	public void SingleBuyButtonPressed()
	{
		AttemptBuyWeapon( m_CurrencySingle.GetCurrency() );
	}
}
