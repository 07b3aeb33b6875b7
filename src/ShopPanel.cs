using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class ShopPanel : MonoBehaviour
{
	public UITexture	m_Sprite;
	public UILabel		m_Title;
	public UILabel		m_Number;
	public UILabel		m_Price;
	public GameObject	m_MainButton;
	public Transform	m_ImageButton;
	public GameObject	m_RoundSticker;
	public UILabel		m_StickerPercentage;
	public GameObject	m_Ribbon;
	public UILabel		m_RibbonLabel;
	public GameObject	m_ItemPrefab;
	public GameObject	m_ItemGameObject;
	public string	m_PostFix = "_obj";
	private string	m_NextScreen;
	private string	m_GameIAPID;
	
	//IAP stuff.
	public GameObject	m_InviteFriends;
	public GameObject	m_LoginFacebook;
	public GameObject	m_SingleBuy;
	public GameObject	m_DoubleLable;
	public GameObject	m_FreeStamp;
	public UILabel		m_FreeStampLable;
	protected bool		m_bFBStuffActive;
	protected bool		m_bAdStuffActive;
	
	static bool			s_bVideoPlayingNotEnded;
	public static bool	IsDiscount = false;
	
	//Double stuff
	public GameObject	m_DoubleStamp;
	
	public virtual void SetAsActionButton( string strTitle, string strTexture, string strFunctionName )
	{
		if( m_Title != null )
		{
			m_Title.text = strTitle;
		}
		
		if( strTexture != null && m_ItemPrefab == null )
			m_ItemPrefab = Resources.Load( strTexture + m_PostFix) as GameObject;
		
		if( m_ItemPrefab != null )
		{
			SetMainGraphicFromPrefab();
		}
		else
		{
			Texture tex = Resources.Load( strTexture ) as Texture;
			if( tex != null )
			{
				m_Sprite.enabled = true;
				m_Sprite.mainTexture = tex;
			}
		}
		
		m_Sprite.transform.parent.GetComponent<UIScreenButton>().onClickFunctionName = strFunctionName;
	}
	
	public virtual void SetAsPurchaseItem( string strTitle, string strNumber, string strCost, string strTexture, string strGameIAPID, string strPercentage = null, string strRibbonText = null,int fullprice = 0 )
	{
		//Add double stuff
		if(strNumber != null && m_DoubleStamp != null)
		{
			if(strNumber.Contains("GOLD") && Sky_setting.buy_gold_double == 2)
			{
				m_DoubleStamp.SetActive(true);
			}
			else if(strNumber.Contains("COIN") && Sky_setting.buy_coin_double == 2)
			{
				m_DoubleStamp.SetActive(true);
			}
			else
			{
				m_DoubleStamp.SetActive(false);
			}
		}
		// End double stuff
		
		if( m_Title != null && strTitle != null)
		{
			m_Title.text = strTitle;
		}
		
		if( m_Number != null )
		{
			if( strNumber != null )
			{
				m_Number.text = strNumber;
			}
			else
			{
				m_Number.gameObject.SetActive(false);
			}
		}
		
		if( m_Price != null )
		{
			m_Price.text = strCost;
			m_Price.enabled = true;
		}
		
		#region Item Stickers and Ribbons
		if( m_RoundSticker != null )
		{
			if( m_StickerPercentage != null && strPercentage != null )
			{
				m_RoundSticker.SetActive( true );
				m_StickerPercentage.text = strPercentage;
			}
			else
            {
				m_RoundSticker.SetActive( false );
			}
		}
		
		if( m_Ribbon != null )
		{	
			if( m_RibbonLabel != null && strRibbonText != null )
			{
				m_Ribbon.SetActive( true );
				m_RibbonLabel.text = strRibbonText;
			}
			else
            {
				m_Ribbon.SetActive( false );
			}
		}
		#endregion
		
		
		#region Discount stamps
		Regex pNumber = new Regex(@"\d+");
		MatchCollection mcNumber = pNumber.Matches(strCost);
		
		if(m_FreeStamp != null)
		{
			if(int.Parse(mcNumber[0].Value) < fullprice && fullprice >= 0 && int.Parse(mcNumber[0].Value) >= 0)
			{
				m_FreeStamp.SetActive(true);
				m_FreeStampLable.text = ((int)Math.Round(((float.Parse(mcNumber[0].Value) / fullprice) * 10))).ToString() + "折";
			}
			else
            {
				m_FreeStamp.SetActive(false);
			}
		}
		#endregion
		
		
		#region Texture
        if (strTexture != null && m_ItemPrefab == null)
        {
            m_ItemPrefab = Resources.Load(strTexture + m_PostFix) as GameObject;
        }
		
		if( m_ItemPrefab != null )
		{
			SetMainGraphicFromPrefab(strRibbonText,  strPercentage);
		}
		else
		{
			Texture tex = Resources.Load( strTexture ) as Texture;
			if( tex != null )
			{
				m_Sprite.enabled = true;
				m_Sprite.mainTexture = tex;
			}
		}
		#endregion
		
		m_GameIAPID = strGameIAPID;
	}
	
	void SetMainGraphicFromPrefab( string strRibbonText = null, string strStickerText = null )
	{
        Transform target = m_Sprite.transform.parent;

        if (m_ItemPrefab != null && target != null)
        {
            m_Sprite.enabled = false;
			
            if( m_ItemGameObject == null )
            {
                m_ItemGameObject = (GameObject)Instantiate(m_ItemPrefab, target.position, Quaternion.identity);
                m_ItemGameObject.transform.parent = target;
                m_ItemGameObject.transform.localPosition = Vector3.zero;
                m_ItemGameObject.transform.localScale = Vector3.one;
            }
			
            ShopPanelAssetOveride SPAO = m_ItemGameObject.GetComponent<ShopPanelAssetOveride>();
            if (SPAO != null)
            {
                SPAO.SetButtonAnimationIgnoreListParent(target.parent);
                if (SPAO.m_OverideRibbon && !string.IsNullOrEmpty(strRibbonText))
                {
                    if (m_Ribbon != null && m_RibbonLabel != null)
                    {
                        m_Ribbon.SetActive(false);
                        m_RibbonLabel.text = string.Empty;
                        m_RibbonLabel.enabled = false;
                    }
                    SPAO.SetRibbonLabelText(strRibbonText);
                }
                else
                {
                    SPAO.ShowRibbon(false);
                }

                if (SPAO.m_OverideSticker && !string.IsNullOrEmpty(strStickerText))
                {
                    if (m_RoundSticker != null && m_StickerPercentage != null)
                    {
                        m_RoundSticker.SetActive(false);
                        m_StickerPercentage.text = string.Empty;
                        m_StickerPercentage.enabled = false;
                    }
                    SPAO.SetStickerPercentageText(strStickerText);
                }
                else
                {
                    SPAO.ShowSticker(false);
                }
            }
        }
	}
	
	public virtual void SetAsNewScreenButton( string strTitle, string strTexture, string strNextScreen )
	{
		if( m_Title != null )
		{
			m_Title.text = strTitle;
		}
		
		if( strTexture != null && m_ItemPrefab == null )
			m_ItemPrefab = Resources.Load( strTexture + m_PostFix) as GameObject;
		
		if( m_ItemPrefab != null )
		{
			SetMainGraphicFromPrefab();
		}
		else
		{
			Texture tex = Resources.Load( strTexture ) as Texture;
			if( tex != null )
			{
				m_Sprite.enabled = true;
				m_Sprite.mainTexture = tex;
			}
		}
		
		m_NextScreen = strNextScreen;
	}
	
	public void FreeGoldButtonPressed()
	{
	}
	
	public void FreeGoldCallback(bool flag)
	{
		if(!flag)
            return;
		
		int numberOfGold = PlayerPrefs.GetInt("FREEGOLDNUMBER", 1);
		string title1 = "免费金条";
		string title2 = string.Format("获得:GOLD:{0}", numberOfGold);
		
		UIScreen_Dialog_MessageBoxMedium.GetInstance().Setup(title1, title2, true, true, null, null);
		UIScreenManager.GetInstance().ActivateScreen("Dialog_MessageBoxMedium", EUIScreenActivate.ActivateModalDialog);
		
		Sky_setting.setGameData("Gold", numberOfGold);
		
		PlayerPrefs.SetString("lastWatchDate", PlayerPrefs.GetString("currentDateTime"));
		int freegoldTimes = PlayerPrefs.GetInt("FREEGOLDTIMES") + 1;
		PlayerPrefs.SetInt("FREEGOLDTIMES", freegoldTimes);
	}
	
	public void GetMorePressed()
	{
		if( m_NextScreen == "FreeGold" )
		{
			FreeGoldButtonPressed();
		}
		else
		if( m_NextScreen != string.Empty )
		{
			UIScreenManager.GetInstance().ActivateScreen( m_NextScreen, EUIScreenActivate.Normal );
		}
	}
	
	public virtual void PurchasePressed()
	{
#if UNITY_ANDROID
		AndroidInterface.Instance.AndroiaStartPurchase (m_GameIAPID);
#endif
		IAPItem item = PTInAppPurchasing.GetIAPItem(m_GameIAPID);
		Sky_setting.iapItem = item;
	}
	
	public void buyModPress()
	{
		string s = m_Price.text.Split(':')[0];
		string s1 = m_Number.text.Split(':')[2];
		
		int i = Convert.ToInt32(s);
		int j = Convert.ToInt32(s1);
		
		bool flag = i > GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Gold);
		 
		if(flag)
		{ 
			PTPurchaseHelper.NotEnoughPrompt(ECurrencyType.Gold, i + GameData.GetInstance().GetPerkData().GetSelectedPerkCost());
		}
		else
		{
			GameData.GetInstance().GetPlayerData().DecrementCurrentCurrency(ECurrencyType.Gold, i);
			GameData.GetInstance().GetPlayerData().AddCurrency(ECurrencyType.ModPoints, j, true);
			
			string info = Text.Get("STR_PURCHASE_SUCCEEDED") + Text.Currency(j, ECurrencyType.ModPoints, true);
			
			UIScreen_Dialog_MessageBox dialog2 = UIScreen_Dialog_MessageBox.GetInstance();
			UIScreen_Dialog_MessageBoxMedium.GetInstance().Setup("正在发货...", info, true, false, null, null);
			UIScreenManager.GetInstance().ActivateScreen("Dialog_MessageBoxMedium", EUIScreenActivate.ActivateModalDialog);
			
			Umeng.GA.Buy("Mod", j, 10);
		}
	}
	
	public void WatchPressed()
	{
        Debug.Log("Not available on this platform!");
	}
	
	public virtual void Exit()
	{
		m_Sprite.mainTexture = Resources.Load("CurrencyShopPlaceholder") as Texture;
	}
	
	public void SetFBStuffActive()
	{
		m_bFBStuffActive = true;
		m_bAdStuffActive = false;

        m_Number.gameObject.SetActive(false);

        SceneUtil.FindChildGameObject(m_InviteFriends, "Label", true).GetComponent<UILabel>().text = string.Format(Text.Get("STR_VIDEOADVERT_INVITEFORGOLD"), 1);
        m_SingleBuy.SetActive(false);
	}
	
	public void SetAdStuffActive()
	{
		m_bAdStuffActive = true;
		m_bFBStuffActive = false;
		
        m_Number.gameObject.SetActive(false);
        m_Sprite.transform.parent.GetComponent<UIScreenButton>().onClickFunctionName = m_MainButton.GetComponent<UIScreenButton>().onClickFunctionName;
	}
	
	public void AdvertFinished(double timeWatched, double totalDuration)
	{
		SoundManager.UnMuteTune();
		
		if(s_bVideoPlayingNotEnded)
		{
			if(timeWatched >= totalDuration)
			{
				s_bVideoPlayingNotEnded = false;
				
				GameData.GetInstance().GetPlayerData().AddCurrency(ECurrencyType.Gold, 1, true);

				string info1 = Text.Get("STR_VIDEOADVERT_GOLDUP").ToUpper();
                string info2 = string.Format(Text.Get("STR_VIDEOADVERT_GAINEDGOLD"), 1);
				UIScreen_Dialog_MessageBoxMedium.GetInstance().Setup(info1, info2, true, true, null, null);
				UIScreenManager.GetInstance().ActivateScreen("Dialog_MessageBoxMedium", EUIScreenActivate.ActivateModalDialog);
				
				GameData.GetInstance().Save();
			}
		}
		else
		{
			Debug.Log("ERROR Vungle overawarding detected and skipped!");
		}
	}
	
	public virtual void Update()
	{
		if(m_bAdStuffActive) 
		{
			m_Price.text = Text.Get("STR_VIDEOADVERT_NOTAVAILABLE");
		}
	}
}
