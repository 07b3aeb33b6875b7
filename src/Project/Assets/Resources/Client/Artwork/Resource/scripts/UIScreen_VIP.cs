/*
 * Shows the player's VIP level, progress bar and next-level badge. Init and Enter both rebuild the
 * display through Refresh, and the buttons go back to the previous screen or open the shop.
 */
using UnityEngine;
using System;

public class UIScreen_VIP : UIScreen
{
	public UISprite PanelVIPLevelSprite;
	public UILabel PanelVIPLevelable;
	public UISprite PanelNextVIPLeveSprite;
	public UISprite PanelVIPLeveSpriteIcon;
	public UILabel ButtonVIPLable;

	public void Refresh()
	{
		// 402f comes first so the ratio is worked out in floating point. For example, 50 of 200
		// points gives 100.5, which is cut to 100 px.
		PanelVIPLevelSprite.width = (int)(402f * GameData.GetInstance().GetVipUpLevelPoint() / GameData.GetInstance().GetVipEveryLevelPoint());
		PanelVIPLevelable.text =  GameData.GetInstance().VipLevel().ToString();
		if(GameData.GetInstance().VipLevel() == 0){
			PanelVIPLeveSpriteIcon.alpha = 0;
		    ButtonVIPLable.text = "VIP";
		}else{
			ButtonVIPLable.text = "VIP" + GameData.GetInstance().VipLevel().ToString();
			// The badge stops at VIP2 and the next-level badge stops at VIP3, whatever the actual
			// level.
			PanelVIPLeveSpriteIcon.spriteName = "VIP" + Math.Min(GameData.GetInstance().VipLevel(), 2).ToString();
		}
		PanelNextVIPLeveSprite.spriteName = "VIP" +  Math.Min(GameData.GetInstance().VipLevel() + 1, 3 ).ToString() + "Graw";
	}

	float GetFillAmount( float LevelValue )
	{
        return LevelValue;
	}
#region 重写父类方法
	public override void Init ()
	{
		Refresh();
	}
	
	public override void Enter ()
	{
		Refresh();
	}
	
	public override void ButtonPressed (string strButton)
	{
		if( strButton == "Back" || strButton == "HWBack"){
			m_ScreenManager.Back();
		} else if( strButton == "GotoShop" ) {//GotoShop
			// The shop opens without adding an entry to the back stack.
			m_ScreenManager.ActivateScreen ("ShopSelect", EUIScreenActivate.DoNotAddToBackStack);
		}else if( strButton == "EnergyRefill" ) {
			Energy.DisplayRefillScreen();
		}
	}
	
	public void OkButtonPressed ()
	{
		m_ScreenManager.Back();
	}
	
	public void Button_NextAvatar ()
	{
	}
	
	public void Button_PrevAvatar ()
	{
	}
#endregion
}
