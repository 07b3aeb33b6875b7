using UnityEngine;
using System;

public class ShopDealPanel : ShopPanel
{
	// Deal
	public UITexture m_DealSprite;
	public UILabel m_Deal1Element4;
	public UILabel m_Deal1Element5;
	public UILabel m_Deal2Element5;
	public UILabel m_Deal3Element5;
	public UILabel m_ExpiryTimeLabel;
	public UILabel m_DealPrice;
	public GameObject m_DealElements;
	public GameObject m_StandardElements;
	
	protected IAPDealItem m_Item;
	
	public void SetAsDeal( string strDealID, IAPDealItem item )
	{
		if( m_DealElements != null )
			m_DealElements.SetActive( true );
		if( m_StandardElements != null)
			m_StandardElements.SetActive( false );
		
		m_Item = item;
		CleanUpMainGraphic();
		
		if( strDealID != null && m_ItemPrefab == null )
			m_ItemPrefab = Resources.Load( strDealID + m_PostFix) as GameObject;
		
		if( m_ItemPrefab != null )
		{
			SetMainGraphicFromPrefab( item.GetElementText(4),item.GetElementText(5),false );
		}
		else
		{
			Texture tex = Resources.Load( strDealID ) as Texture;
			if( tex != null )
			{
				m_DealSprite.mainTexture = tex;
			}
		}
		
		UpdateExpiryTime();
	}
	
	void SetMainGraphicFromPrefab( string Reward1, string Reward2, bool Button = false )
	{
		if( m_ImageButton == null )
			m_ImageButton = m_DealSprite.transform.parent;
		
		if( m_ItemPrefab != null && m_ImageButton != null )
		{
			m_Sprite.enabled = false;
			
			if( m_ItemGameObject == null )
			{
				m_ItemGameObject = (GameObject) Instantiate( m_ItemPrefab, m_ImageButton.position, Quaternion.identity );
				m_ItemGameObject.transform.parent = m_ImageButton;
				m_ItemGameObject.transform.localScale = Vector3.one;
			}
			
			ShopPanelAssetOveride SPAO = m_ItemGameObject.GetComponent<ShopPanelAssetOveride>();
			if( SPAO != null )
			{
				SPAO.SetCoinReward( Reward1 );
				SPAO.SetGoldReward (Reward2);
				SPAO.SetButtonAnimationIgnoreListParent( m_ImageButton );
			}
		}
	}
	
	void CleanUpMainGraphic()
	{
		if( m_ItemPrefab != null )
		{
			m_ItemPrefab = null;
		}
		
		if( m_ItemGameObject != null )
		{
			if(m_ItemGameObject.GetComponent<ShopPanelAssetOveride>() != null)
			{
				m_ItemGameObject.GetComponent<ShopPanelAssetOveride>().DestroyAllCreated();
			}
			DestroyImmediate(m_ItemGameObject);
		}
	}
	
	private bool	BDiscount(){
		return false;
	}
	
	public override void Update()
	{
		UpdateExpiryTime();
		UpdatePrice();
		
		if(m_ItemPrefab == null)
			return;
		
		if(m_ItemPrefab.name.Contains("Coins"))
		{
			if(Sky_setting.buy_coin_double == 2)
			{
				m_DoubleLable.SetActive(true);
			}
			else
			{
				m_DoubleLable.SetActive(false);
			}
			
			if(BDiscount() == true)
			{
				m_FreeStamp.SetActive(true);
			}
			else
			{
				m_FreeStamp.SetActive(false);
			}
		}
		else if(m_ItemPrefab.name.Contains("Gold") && m_ItemPrefab.name != "FreeGold_Shop_obj")
		{
			if(Sky_setting.buy_gold_double == 2)
			{
				m_DoubleLable.SetActive(true);
			}
			else
			{
				m_DoubleLable.SetActive(false);
			}
			
			if(BDiscount() == true)
			{
				m_FreeStamp.SetActive(true);
			}
			else
			{
				m_FreeStamp.SetActive(false);
			}
		}
		else
		{
			m_DoubleLable.SetActive(false);
			m_FreeStamp.SetActive(false);
		}
	}
	
	private void UpdateExpiryTime()
	{
		if( m_Item == null || !m_Item.IsAvailableToPurchase() )
		{
			if( m_ExpiryTimeLabel != null )
			{
				m_ExpiryTimeLabel.text = Text.Red() + "--:--:--";
				if(m_Price)
					m_Price.enabled = false;
			}
		}
		else 
		{
			DateTime Expires;
			m_Item.GetExpiryTime( out Expires );
			
			TimeSpan span = Expires - PTServerTime.GetDeviceDateTime();
			
			if( m_ExpiryTimeLabel != null )
			{
				string TimeColour = Text.Green();
				if( span.TotalHours < 6 )
					TimeColour = Text.Red();
				
				m_ExpiryTimeLabel.text = TimeColour + string.Format("{0:D2}:{1:D2}:{2:D2}",span.Hours,span.Minutes,span.Seconds);
			}
		}
	}
	
	private void UpdatePrice()
	{
		if( m_Item != null && m_DealPrice != null )
		{
			string Preamble = Text.Get("STR_DEALOFFER").ToUpper();
			
			string Price = PTInAppPurchasing.GetProductFormattedPrice( m_Item.GameID );
			m_DealPrice.text = string.Format(Preamble,Price);
		}
	}
	
	public override void PurchasePressed()
	{
		if( m_Item != null && m_Item.IsAvailableToPurchase() )
		{
#if UNITY_ANDROID
			AndroidInterface.Instance.AndroiaStartPurchase(m_Item.GameID);
#endif
			
			Sky_setting.iapItem = PTInAppPurchasing.GetIAPItem(m_Item.GameID) as IAPDealItem;
		}
	}
	
	public override void SetAsActionButton( string strTitle, string strTexture, string strFunctionName )
	{
		if( m_DealElements != null )
			m_DealElements.SetActive( false );
		if( m_StandardElements != null)
			m_StandardElements.SetActive( true );
		
		CleanUpMainGraphic();
		base.SetAsActionButton( strTitle, strTexture, strFunctionName );
	}
	
	public override void SetAsNewScreenButton( string strTitle, string strTexture, string strNextScreen )
	{
		if( m_DealElements != null )
			m_DealElements.SetActive( false );
		if( m_StandardElements != null)
			m_StandardElements.SetActive( true );
		
		CleanUpMainGraphic();
		base.SetAsNewScreenButton( strTitle, strTexture, strNextScreen );
	}
	
	public override void Exit()
	{
		base.Exit();
		m_DealSprite.mainTexture = Resources.Load("CurrencyShopPlaceholder") as Texture;
		CleanUpMainGraphic();
	}
}
