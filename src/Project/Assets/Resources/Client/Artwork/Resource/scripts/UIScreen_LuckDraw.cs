/*
 * Runs an eight-slot lucky-draw wheel. Init loads the slot data and the daily free-draw flag,
 * Enter and ButtonReset set each slot's weight, and the action button either draws for free or
 * charges 3 gold. LuckReady picks the winning slot before any animation with a weighted roll.
 * LuckDrawRotate then steps a highlight around the wheel through Invoke, speeding up on the first
 * lap and slowing afterwards until it lands on that slot. OpenBox records the used free draw in
 * PlayerPrefs, grants the prize and shows the result box one second later.
 */
using UnityEngine;
using System;

public class UIScreen_LuckDraw : UIScreen
{
	private int lucknum;
	private float rotateTime;
	/// <summary>
	/// Laps completed; it goes up by one each time lucknum wraps back to 0.
	/// </summary>
	private int luckCycle;
	private int readyNum;

	public LuckDrawItem[] m_luckItem;
	public int m_targetnum;
	public UIScreenButton m_ActionButton;
	public GameObject m_LuckMessageBox;
	public GameObject Glow;
	public AudioClip ding;
	public AudioClip sting;
    public int[] dontShowNum;
	/// <summary>
	/// Kept as the strings "true" or "false" to match the PlayerPrefs value it mirrors.
	/// </summary>
	string firstDraw = "true";
	/// <summary>
	/// Weight of each slot against the 0–999 roll in getRandom. It has a fixed eight entries, so
	/// m_luckItem must hold no more than eight items.
	/// </summary>
	int[] luckProbability = new int[8];

	public override void Init ()
	{
		// Time of the last free draw. It defaults to the year 2000, so a first run counts as a new
		// day.
		DateTime timeIfHasFree = DateTime.Parse( PlayerPrefs.GetString("UIScreen_LuckDraw.HasFreeDataTime","01/01/2000 00:00:00") );
		DateTime timeNow = PTServerTime.GetDeviceDateTime();
		// Restores the free draw once the clock is past the stored time and on a different day of
		// the year.
		if(timeNow.CompareTo(timeIfHasFree) > 0 && timeIfHasFree.DayOfYear != timeNow.DayOfYear){
			PlayerPrefs.SetString("UIScreen_LuckDraw.firstDraw","true");
		}
		firstDraw = PlayerPrefs.GetString("UIScreen_LuckDraw.firstDraw","true");
		LuckItemInit();
	}

	public override void Enter()
	{
		ButtonReset();

		// Runs after ButtonReset so that an owned weapon in slot 6 or 7 keeps weight 0 even when
		// paid mode has set it to 5.
		if(GameData.GetInstance().GetStoreData().GetWeapon(m_luckItem[6].ID).IsOwned()) {
			setActiveFalse(6);
			luckProbability[6] = 0;
		}

		if(GameData.GetInstance().GetStoreData().GetWeapon(m_luckItem[7].ID).IsOwned()) {
			setActiveFalse(7);
			luckProbability[7] = 0;
		}
	}

	//初始化
	void LuckItemInit()
	{
		LuckDrawData holder = LuckDrawData.Instance();
		//初始化每个道具的数值
		for(int i = 0 ; i < m_luckItem.Length ; i++){
			// A zero count leaves the item's existing num and label unchanged.
			if(holder.items[i].Count != 0){
				m_luckItem[i].num = holder.items[i].Count;
				m_luckItem[i].NumLable.text = "X" + holder.items[i].Count;
			}
			m_luckItem[i].ID = holder.items[i].ID;
			m_luckItem[i].NameLable.text = holder.items[i].Name;
			m_luckItem[i].sprite.spriteName = holder.items[i].SpriteName;
			luckProbability[i] = holder.items[i].Probability;
		}
        Debug.Log(luckProbability);
	}

	void setActiveFalse(int num){
		m_luckItem[num].NameLable.color = new Color32(86,86,86,255);
		m_luckItem[num].sprite.color =  new Color32(94,94,94,255);
		luckProbability[num] = 0;
	}

	void ButtonReset(){
		// A free draw sets slots 6 and 7 to weight 0, so those slots can only be won with paid
		// draws.
		if(firstDraw == "true"){
			m_ActionButton.gameObject.GetComponentInChildren<UILabel>().text = "免费";
			luckProbability[6] = 0;
			luckProbability[7] = 0;
		}
		else{
			m_ActionButton.gameObject.GetComponentInChildren<UILabel>().text = "3 :GOLD:";
			luckProbability[6] = 5;
			luckProbability[7] = 5;
		}
	}

	public void ActionButtonPressed()
	{
		if (firstDraw == "true"){
			LuckReady();
		}else{
			if(3 > GameData.GetInstance().GetPlayerData().GetCurrentCurrency( ECurrencyType.Gold )){
				PTPurchaseHelper.NotEnoughPrompt( ECurrencyType.Gold, ( 3 + GameData.GetInstance().GetPerkData().GetSelectedPerkCost() ) );
				return;
			} else {
				GameData.GetInstance().GetPlayerData().DecrementCurrentCurrency( ECurrencyType.Gold, 3 );
				//商场统计
				Sky_setting.AddLevelValue(4f);
				LuckReady();
			}
		}
	}

	void LuckReady(){
		//隐藏底部状态栏
		PTGlobalInfoBar.GetInstance().Show( false, false, false, false );
	
		m_ActionButton.isEnabled = false;
		Glow.SetActive(false);
		// Restarts from slot 0 with a 0.4 s step. The target is chosen here, before the wheel
		// starts moving.
		lucknum = 0;
		rotateTime = 0.4f;
		luckCycle = 0;
		m_targetnum  = getRandom(UnityEngine.Random.Range(0, 1000),luckProbability);
		LuckDrawRotate();
	}

	public override void ButtonPressed( string strButton )
	{
		if( strButton == "Back" || strButton == "HWBack" ){
			m_ScreenManager.ActivateScreen("ChallengeMap", EUIScreenActivate.Normal );
		} else if( strButton == "GotoShop" ) {
			m_ScreenManager.ActivateScreen("ShopSelect", EUIScreenActivate.Normal );
		} else if( strButton == "EnergyRefill" ) {
			Energy.DisplayRefillScreen();
		}
	}

	/// <summary>
	/// Keeps a running total of the weights and returns the first slot whose total reaches ran. For
	/// example, weights 100 and 200 with ran 150: 150 &gt; 100, then 150 &lt;= 300, so slot 1 is
	/// returned. If ran is above every total, slot 0 is returned.
	/// </summary>
	int getRandom(int ran,int[] Probabilitys){
		int num = Probabilitys[0];
		for(int i = 0 ; i <= 7 ; i++){
			if(ran <= num){
				return i;
			}
			if(i + 1 < Probabilitys.Length){
				num += Probabilitys[i+1];
			}
		}
		return 0;
	}

	public void LuckDrawRotate()
	{
		//添加音效
		NGUITools.PlaySound(ding);
		// Clears the previous slot's highlight, wrapping from slot 0 back to slot 7.
		if (lucknum==0) {
			setColor(7,0);
		}else{
			setColor(lucknum-1,0);
		}
		setColor(lucknum,1);
		// From the second lap on, each step waits 0.05–0.08 s longer, which slows the wheel.
		if (luckCycle >= 1) {
			rotateTime += UnityEngine.Random.Range(0.05f, 0.08f); 
			if (lucknum == m_targetnum) {
				// Slots 4–7 can stop on the second lap, but slots 0–3 only on the third lap
				// (luckCycle 2), so the wheel always completes at least one full lap.
				if (m_targetnum > 3) {
					if (lucknum == m_targetnum) {
						OpenBox(m_luckItem[lucknum], lucknum);
						return;
					}
				} else {
					if (luckCycle == 2 && lucknum == m_targetnum) {
						OpenBox(m_luckItem[lucknum], lucknum);
						return;
					}
				}
			}
		}else{
			// On the first lap the wheel speeds up: the 0.4 s step drops by 0.05 each time until
			// it is about 0.1 s.
			if (rotateTime > 0.1) {
				rotateTime -= 0.05f;
			}
		}
		if (lucknum < 7) {
			lucknum++;
		} else {
			lucknum = 0;
		}
		if (lucknum == 0) {
			luckCycle++;
		}
		// Schedules the next step by method name, so this method must keep its name.
		Invoke("LuckDrawRotate",rotateTime);
	}

	void setColor(int num,int a){
		// Changes only the highlight's alpha: an a of 1 shows it and 0 hides it.
		m_luckItem[num].target.color = new Color(m_luckItem[num].target.color.r,m_luckItem[num].target.color.g,m_luckItem[num].target.color.b,a);
	}

	void OpenBox(LuckDrawItem LDI,int num){
		// The flag and time are saved only here, so the free draw is spent only once a prize has
		// been given.
		PlayerPrefs.SetString("UIScreen_LuckDraw.firstDraw","false");
		PlayerPrefs.SetString("UIScreen_LuckDraw.HasFreeDataTime",PTServerTime.GetDeviceDateTime().ToString());
		firstDraw = "false";
		ButtonReset();
		NGUITools.PlaySound(sting);

        Sky_setting.setGameData(LDI.ID,LDI.num);//更新游戏信息

		m_LuckMessageBox.GetComponent<LuckMessBox>().obj.spriteName = LDI.sprite.spriteName;
        // Premium prizes show a smaller icon and no count label.
        if( LDI.ID.Contains("Premium") )
        {
		    m_LuckMessageBox.GetComponent<LuckMessBox>().obj.height = 75;
		    m_LuckMessageBox.GetComponent<LuckMessBox>().num.gameObject.SetActive(false);
        }
        else
        {
		    m_LuckMessageBox.GetComponent<LuckMessBox>().obj.height = 150;
		    m_LuckMessageBox.GetComponent<LuckMessBox>().num.gameObject.SetActive(true);
        }
		m_LuckMessageBox.GetComponent<LuckMessBox>().num.text = "X" + LDI.num;
		Invoke("finish",1f);
	}

	/**
     * @brief 
     * 显示出结果图标
     */
	void finish(){
		iTween.ScaleTo (m_LuckMessageBox, new Vector3(1f,1f,1f),0.5f);

		for(int i = 0 ; i < m_luckItem.Length; i++){
			setColor(i, 0);
		}
	}

	/// <summary>
	/// Undoes the lockout from LuckReady: it shows the info bar again, shrinks the result box, and
	/// re-enables the button and glow.
	/// </summary>
	void CloseBox(){
		PTGlobalInfoBar.GetInstance().Show( true, false, false, true );
		iTween.ScaleTo (m_LuckMessageBox, new Vector3(0f,0f,0f),0.5f);
		m_ActionButton.isEnabled = true;
        Glow.SetActive(true);
	}
}
