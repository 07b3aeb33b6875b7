/*
 * Drives one entry in the perk screen. Init loads the perk's data and picks a currency and price,
 * then Refresh decides which of the select, deselect and not-allowed controls show and fills the
 * upgrade bar. The button handlers do four things: select or deselect the perk under the shared
 * selection limit; buy extra copies with the chosen currency; or buy a random blessing whose type
 * and strength come from weighted tables. Selection changes refresh the whole perk dialog.
 * RandomItem pairs a name with an integer weight for those tables.
 */
using UnityEngine;

public class PerkPanel : MonoBehaviour{

	private GameDataPerk	m_Perk;
	private bool			m_bPerkAllowed;
	/// <summary>
	/// Owned count of the perk, loaded in Init and written back to the perk data after each
	/// purchase.
	/// </summary>
	private int 			m_bPerkNum;

	public UILabel NameLabel;
	public UISprite Icon;
	public UICurrencyValue Price;
	public UILabel Num;

	public UnityEngine.GameObject SelectButton;
	public UnityEngine.GameObject DeselectButton;
	public UnityEngine.GameObject NotAllowedPanel;

	public UISegmentedProgressBar m_UpgradesBar;

	public PerkPanelType m_PerkPanelType;
	public ECurrencyType m_ECurrencyType ;
	public UILabel blessingText;
	public string m_TypeName;
	public float m_StrengthNum;

	// Initial blessing button price
	public int BlessPrice = 100;


	/// <summary>
	/// Each table's weights sum to 100, matching the 0 to 99 range of Random.Range(0, 100), so
	/// getRandom always finds an entry.
	/// </summary>
	RandomItem[] blessTypeItems = new RandomItem[]{
		new RandomItem("武器伤害提升",20),new RandomItem("重新装填提速",20),new RandomItem("射程提升",20),new RandomItem("射速提升",20),new RandomItem("瞄准伤害提升",20)};
	RandomItem[] blessStrengthItems = new RandomItem[]{
		new RandomItem("5",11),new RandomItem("6",12),new RandomItem("7",13),new RandomItem("8",15),new RandomItem("9",12),new RandomItem("10",10),new RandomItem("11",9),new RandomItem("12",8),new RandomItem("13",6),new RandomItem("14",4)};
	public GameObject m_UpIcon;

	public void Init( EPerk ePerk )
	{
		m_Perk = GameData.GetInstance().GetPerkData().GetPerk( ePerk );

		NameLabel.text = m_Perk.GetName().ToUpper();
		Icon.spriteName = m_Perk.GetIconName();

		if( m_PerkPanelType == PerkPanelType.Perk ){
			// Perks priced at 10 or less use gold and the rest use cash; BuyButtonPressed charges
			// the same currency.
			if(m_Perk.GetPrice() <=10){
				m_ECurrencyType = ECurrencyType.Gold;
			}else{
				m_ECurrencyType = ECurrencyType.Cash;
			}
			Price.SetValue(m_ECurrencyType, m_Perk.GetPrice() );
		}
		else{
			// Other panel types show a starting price of 100 cash.
			Price.SetValue( ECurrencyType.Cash, 100);
		}

		int num = m_Perk.GetInitialQuantity();

		m_bPerkAllowed = m_Perk.IsAllowed();
		m_bPerkNum = m_Perk.GetPerkNum();

		Refresh();

		// Shows the full owned count; selecting the perk later replaces it with the count left
		// after the initial quantity.
		Num.text = m_bPerkNum.ToString();
	}


	void Update () {
	}

	public void Refresh()
	{
		bool bPerkSelected = m_Perk.IsSelected();
		if( !m_bPerkAllowed )
		{
			NGUITools.SetActive( NotAllowedPanel, true );

			// ensure the states show the right buttons
			NGUITools.SetActive( DeselectButton, false );
			NGUITools.SetActive( SelectButton, false );
		}
		else
		{
			NGUITools.SetActive( NotAllowedPanel, false );

			// ensure the states show the right buttons
			NGUITools.SetActive( DeselectButton, bPerkSelected );
			NGUITools.SetActive( SelectButton, !bPerkSelected );
		}

		// Once the shared selection limit is reached, an unselected perk gets a disabled select
		// button, and a disallowed perk's button is always disabled.
		bool bHitSelectLimit =  GameData.GetInstance().GetPerkData().GetNumSelected() >= GameData.GetInstance().GetPerkData().GetNumSelectable() ;

		bool bIsSelectable = ( bPerkSelected || !bHitSelectLimit ) && m_bPerkAllowed ;

		SelectButton.GetComponent<UIScreenButton>().isEnabled  = bIsSelectable ;

		// ensure progress bar reflects the upgrade levels
		m_UpgradesBar.numSegments = m_Perk.GetStoreItem().GetNumLevels();

		if ( m_Perk.GetStoreItem().IsAwaitingDelivery() )
		{
			// A pending upgrade lights one extra segment and makes it the focus, so level 2
			// awaiting delivery shows 3 segments with the last tinted by the pulse colour.
			m_UpgradesBar.fillAmount = m_Perk.GetStoreItem().GetCurrentLevel() + 1;
			m_UpgradesBar.focusLastLitSegment = true;
		}
		else
		{
			m_UpgradesBar.fillAmount = m_Perk.GetStoreItem().GetCurrentLevel();
			m_UpgradesBar.focusLastLitSegment = false;
		}

		
		m_UpgradesBar.focusTint = UIScreen.GetGreenUpgradeSegmentPulse();
	}

	public void SelectButtonPressed()
	{ 
		bool bPerkSelected = m_Perk.IsSelected();
		if( !bPerkSelected  && GameData.GetInstance().GetPerkData().GetNumSelected() < GameData.GetInstance().GetPerkData().GetNumSelectable())
		{
			// Selecting needs at least one owned copy.
			if( m_bPerkNum != 0){
				bPerkSelected = true ;
				m_Perk.SetSelected(true);
				if(m_bPerkNum >=m_Perk.GetInitialQuantity()){
					// Shows the copies left after the initial quantity is taken: 5 owned with 2
					// initial shows 3, and fewer than the initial quantity shows 0. The stored
					// count itself is not changed.
					Num.text = (m_bPerkNum -m_Perk.GetInitialQuantity()).ToString();
				}else{
					Num.text = "0";
				}
				UIScreen_Dialog_PerkSelect.GetInstance().Refresh() ;
			}

		}

	}

	public void BuyButtonPressed()
	{
		// True when the price exceeds the balance; a prompt is then shown with the price plus the
		// cost of the selected perks, and nothing is charged.
		bool enoughCurrency = m_Perk.GetPrice() > GameData.GetInstance().GetPlayerData().GetCurrentCurrency( m_ECurrencyType );
		if ( enoughCurrency )
		{
			PTPurchaseHelper.NotEnoughPrompt( m_ECurrencyType,m_Perk.GetPrice() + GameData.GetInstance().GetPerkData().GetSelectedPerkCost() );
			return;
		}
		GameData.GetInstance().GetPlayerData().DecrementCurrentCurrency( m_ECurrencyType,m_Perk.GetPrice() );
		Umeng.GA.Buy(m_Perk.GetName() , 1 , m_Perk.GetPrice());
		Sky_setting.AddLevelValue (3f);
		m_bPerkNum++;
		// The label is incremented separately from m_bPerkNum, so while the perk is selected it
		// keeps showing the remaining count plus one.
		Num.text = (int.Parse(Num.text) + 1).ToString();
		// Update storage with latest count
		m_Perk.SetPerkNum( m_bPerkNum );
	}

	public void BlessBuyButtonPressed(){


		bool enoughCurrency = BlessPrice > GameData.GetInstance().GetPlayerData().GetCurrentCurrency( ECurrencyType.Cash );
		if ( enoughCurrency )
		{
			PTPurchaseHelper.NotEnoughPrompt( ECurrencyType.Cash , BlessPrice + GameData.GetInstance().GetPerkData().GetSelectedPerkCost() );
			return;
		}
		GameData.GetInstance().GetPlayerData().DecrementCurrentCurrency( ECurrencyType.Cash , BlessPrice);

		// Each blessing costs 10 more than the last, giving 100, 110 and 120 for successive buys
		// during this panel's life.
		BlessPrice += 10;
		Price.SetValue( ECurrencyType.Cash, BlessPrice );

		int ran = Random.Range (0, 100);

		int ran1 = Random.Range (0, 100);

		// Two separate rolls pick type and strength independently of each other.
		RandomItem typeItem = getRandom ( ran , blessTypeItems );

		RandomItem strengthItem = getRandom ( ran1, blessStrengthItems );

		blessingText.text = typeItem.Name + strengthItem.Name + "%";

		m_TypeName = typeItem.Name;
		m_UpIcon.SetActive (true);

		// The strength names are plain integers, so this yields the percentage shown in the text.
		m_StrengthNum = float.Parse (strengthItem.Name);
		Sky_setting.AddLevelValue (2f);
	}

	RandomItem getRandom(int ran , RandomItem[] ranIt){

		// Walks the cumulative weights. With ran 25, the type table's first threshold of 20 fails,
		// the threshold moves on to 40, and the second entry is returned. The weights must total
		// more than any roll passed in.
		int threshold = ranIt[0].Probability;

		for(int i= 0 ;i<ranIt.Length; i++){
			if(ran <threshold){
				return ranIt[i];
			}

			threshold+=ranIt[i+1].Probability;
		}

		return null;

	}



	public void DeselectButtonPressed()
	{
		bool bPerkSelected = m_Perk.IsSelected();
		if( bPerkSelected )
		{
			m_Perk.SetSelected(false);
			// Deselecting restores the full owned count on the label.
			Num.text = m_bPerkNum.ToString();
			UIScreen_Dialog_PerkSelect.GetInstance().Refresh() ;
		}
	}

}
public class RandomItem{

	public string Name;

	public int Probability;

	public RandomItem(){
		this.Name = string.Empty;
		this.Probability = 0;
	}
	public RandomItem(string name ,int probability){
		this.Name = name;
		this.Probability = probability;
	}
}
