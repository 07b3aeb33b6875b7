/*
 * Builds the armoury's weapon list and weapon details screens once their scene objects exist.
 * ArmouryLayout lays out whichever of the two screens is present under the UI root. Each layout
 * wires tab, buy, equip and upgrade buttons, fills the screen's arrays of stats, upgrade buttons
 * and mods, and reparents objects so panels show and hide with their parents. The helpers work on
 * public field names by reflection: Field reads the object behind a field, Nest moves fields'
 * objects under another's, and Press renames a field's object and makes it a button.
 */
using System.Reflection;
using UnityEngine;

// The armoury of the front end: the weapon list ("WeaponSelect") with its weapon and perk panels, one weapon's
// details ("WeaponDetails") with its stats, upgrades and mods, and the weapon models that WeaponManager loads.
public static partial class SceneTable
{
	/// <summary>
	/// Tab order fixes the index in m_aTabButtonSprites; each tab's button calls
	/// "&lt;tab&gt;ButtonPressed" on the screen, e.g. "PistolsButtonPressed".
	/// </summary>
	static readonly string[] s_ArmouryTabs = { "Pistols", "Shotguns", "Machineguns", "Rifles", "Gadgets" };
	static readonly string[] s_UpgradeLines = { "Body", "Clip", "Sights" };

	static void ArmouryLayout(GameObject root)
	{
		Transform select = root.transform.Find("WeaponSelect");
		Transform details = root.transform.Find("WeaponDetails");
		// Either screen may be absent from the root; only those found are laid out.
		if (select != null)
		{
			WeaponSelectLayout(select.GetComponent<UIScreen_WeaponSelect>(), root.GetComponent<UIRoot>());
		}
		if (details != null)
		{
			WeaponDetailsLayout(details.GetComponent<UIScreen_WeaponDetails>(), root.GetComponent<UIRoot>());
		}
	}

	static void WeaponSelectLayout(UIScreen_WeaponSelect screen, UIRoot uiRoot)
	{
		GameObject go = screen.gameObject;
		screen.m_aTabButtonSprites = new UISprite[s_ArmouryTabs.Length];
		for (int i = 0; i < s_ArmouryTabs.Length; i++)
		{
			GameObject tab = MethodButton(go, s_ArmouryTabs[i], go, s_ArmouryTabs[i] + "ButtonPressed");
			screen.m_aTabButtonSprites[i] = tab.AddComponent<UISprite>();
		}

		// the panels sit in a grid inside a clipped scroll view
		GameObject scroll = screen.m_ScrollView.gameObject;
		// The scroll view gets a UIPanel and an anchor tied to the UI root; the grid, which
		// becomes the panel parent, is then moved inside it.
		Wire(Add(scroll, Type("UIPanel")), 0);
		Wire(Add(scroll, typeof(FrontEndScrollViewAnchor)), 0);
		scroll.GetComponent<FrontEndScrollViewAnchor>().m_UIRoot = uiRoot;
		screen.m_UIGrid.transform.parent = scroll.transform;
		screen.m_WeaponPanelParent = screen.m_UIGrid.gameObject;

		FrontEndWeaponPanel weapon = Child(go, "WeaponPanel", "FrontEndWeaponPanel").GetComponent<FrontEndWeaponPanel>();
		screen.m_WeaponPanelTemplate = weapon.gameObject;
		Nest(weapon, "m_OwnedPanel", "m_EquipButton", "m_EquippedText");
		BuyButtons(weapon, "m_BuyPanel", "m_DeliveryPanel");
		// Reparenting a parent carries its subtree, so m_BuyPanel, already filled by BuyButtons,
		// can now take m_PreviewButton too.
		Nest(weapon, "m_BuyPanel", "m_PreviewButton");
		Nest(weapon, "m_PowerBarPanel", "m_BasePower", "m_MaxPower", "m_PowerBar");
		Nest(weapon, "m_RankLockedPanel", "m_RankLockedMessage");
		Nest(weapon, "m_ChallengeLockedPanel", "m_ChallengeLockedChallenge");
		Press(weapon, "m_EquipButton", "EquipButtonPressed");
		Press(weapon, "m_PreviewButton", "InfoButtonPressed");
		Press(weapon, "m_WeaponSprite", "ImageButtonPressed");
		// The upgrade button is made inside the owned panel, so it is inactive whenever that panel
		// is.
		MethodButton(Field(weapon, "m_OwnedPanel"), "UpgradeButton", weapon.gameObject, "UpgradeButtonPressed");
		Caption(weapon.m_EquippedText, "已装备");
		// The template is left inactive, so FindActive and the screen report skip it, while
		// GameHost's show command still reaches it through its inactive fallback.
		weapon.gameObject.SetActive(false);

		FrontEndPerkPanel perk = Child(go, "PerkPanel", "FrontEndPerkPanel").GetComponent<FrontEndPerkPanel>();
		screen.m_PerkPanelTemplate = perk.gameObject;
		Nest(perk, "m_UnlockedRoot", "m_PerkSprite", "m_PerkDesc", "m_PowerBar", "m_UpgradeLevelValue", "m_DeliveringRoot", "m_MaxxedRoot", "m_UpgradeableRoot", "m_LevelUpRoot");
		Nest(perk, "m_LockedRoot", "m_LockedDesc");
		Nest(perk, "m_UpgradeableRoot", "m_Stat1", "m_Stat2", "m_Stat1Val", "m_Stat2Val", "m_Stat1Upg", "m_Stat2Upg");
		BuyButtons(perk, "m_UpgradeableRoot", "m_DeliveringRoot");
		Nest(perk, "m_MaxxedRoot", "m_MaxedStat1", "m_MaxedStat2");
		Nest(perk, "m_LevelUpRoot", "m_NextUpgradeLevel");
		perk.gameObject.SetActive(false);
		// Runs after all nesting and includes inactive children, so the inactive templates' price
		// labels are renamed too.
		PriceLabels(go);
	}

	static void WeaponDetailsLayout(UIScreen_WeaponDetails screen, UIRoot uiRoot)
	{
		GameObject go = screen.gameObject;
		FrontEndWeaponDetailsFloorAnchor floor = Child(go, "Floor", "FrontEndWeaponDetailsFloorAnchor").GetComponent<FrontEndWeaponDetailsFloorAnchor>();
		floor.m_UIRoot = uiRoot;

		// One stat object per EWeaponStat value, named "Stat" plus the value's name; its value
		// labels take the stat's name and "<stat>Upgrade", so label lists show them by stat.
		screen.m_aStats = new FrontEndWeaponStat[(int)EWeaponStat.Count];
		for (int i = 0; i < screen.m_aStats.Length; i++)
		{
			string stat = ((EWeaponStat)i).ToString();
			screen.m_aStats[i] = Child(go, "Stat" + stat, "FrontEndWeaponStat").GetComponent<FrontEndWeaponStat>();
			screen.m_aStats[i].m_SingleValue.name = stat;
			screen.m_aStats[i].m_CurValue.name = stat;
			screen.m_aStats[i].m_UpgValue.name = stat + "Upgrade";
		}

		GameObject owned = screen.m_OwnedPanel;
		screen.m_UpgradeButtons = new FrontEndUpgradeButton[s_UpgradeLines.Length];
		for (int i = 0; i < s_UpgradeLines.Length; i++)
		{
			FrontEndUpgradeButton upgrade = Child(owned, s_UpgradeLines[i] + "Upgrade", "FrontEndUpgradeButton").GetComponent<FrontEndUpgradeButton>();
			// e.g. "Clip" gives "STR_WEAPONUPGRADE_CLIP"; the maxed text uses the same ID.
			upgrade.m_strTextIDNormal = "STR_WEAPONUPGRADE_" + s_UpgradeLines[i].ToUpper();
			upgrade.m_strTextIDMaxed = upgrade.m_strTextIDNormal;
			Nest(upgrade, "m_DeliveryBarPanel", "m_DeliveryTimer");
			Press(upgrade, "m_Button", "UpgradeButtonPressed");
			screen.m_UpgradeButtons[i] = upgrade;
		}

		screen.m_WeaponMods = new FrontEndWeaponMod[(int)EWeaponModStatType.Count];
		for (int i = 0; i < screen.m_WeaponMods.Length; i++)
		{
			// Mods are numbered from 1, so index 0 is "Mod1"; each mod's row root is its own
			// object.
			FrontEndWeaponMod mod = Child(screen.m_ModsPanel, "Mod" + (i + 1), "FrontEndWeaponMod").GetComponent<FrontEndWeaponMod>();
			mod.m_RowRoot = mod.gameObject;
			Press(mod, "m_PlusButton", "PlusButtonPressed");
			screen.m_WeaponMods[i] = mod;
		}

		// m_ModBuyButton goes under m_ModsPanel, and m_ModCost under it in turn, so the cost hides
		// with both.
		Nest(screen, "m_OwnedPanel", "m_EquipButton", "m_EquippedText", "m_UpgradeDesc", "m_ModsButton");
		Nest(screen, "m_LockedPanel", "m_LockedMessage");
		BuyButtons(screen, "m_BuyPanel", "m_DeliveryPanel");
		Nest(screen, "m_ModsPanel", "m_ModInfo", "m_ModDesc", "m_ModPoints", "m_ModBuyButton");
		Nest(screen, "m_ModBuyButton", "m_ModCost");
		Nest(screen, "m_RecommendationPanel", "m_RecommendationText", "m_RecommendationIcon");
		Press(screen, "m_EquipButton", "EquipButtonPressed");
		Caption(screen.m_EquippedText, "已装备");
		Press(screen, "m_ModsButton", "ModsButtonPressed");
		Press(screen, "m_ModBuyButton", "ModBuyButtonPressed");
		PriceLabels(go);
	}

	// the buttons that buy an item for one currency or the other, or hurry its delivery, with their prices
	static void BuyButtons(Component owner, string buyPanel, string deliveryPanel)
	{
		// The buy panel holds the three buy buttons, each with its currency label; the delivery
		// panel holds the deliver-now button with its currency and the timer.
		Nest(owner, buyPanel, "m_BuyButtonSingle", "m_BuyButton1", "m_BuyButton2");
		Nest(owner, "m_BuyButtonSingle", "m_CurrencySingle");
		Nest(owner, "m_BuyButton1", "m_Currency1");
		Nest(owner, "m_BuyButton2", "m_Currency2");
		Nest(owner, deliveryPanel, "m_DeliverNowButton", "m_DeliveryTimer");
		Nest(owner, "m_DeliverNowButton", "m_CurrencyDelivery");
		Press(owner, "m_BuyButtonSingle", "SingleBuyButtonPressed");
		Press(owner, "m_BuyButton1", "Buy1ButtonPressed");
		Press(owner, "m_BuyButton2", "Buy2ButtonPressed");
		Press(owner, "m_DeliverNowButton", "DeliverButtonPressed");
	}

	// the fixed text of a label of the scene
	static void Caption(GameObject go, string text)
	{
		UILabel label = (UILabel)Add(go, typeof(UILabel));
		Wire(label, 0);
		label.text = text;
	}

	// a price's label is named after the price it shows
	static void PriceLabels(GameObject go)
	{
		foreach (UICurrencyValue price in go.GetComponentsInChildren<UICurrencyValue>(true))
		{
			// Drops the first two characters of the price object's name, e.g. "m_Price" names its
			// label "Price".
			price.m_Label.name = price.name.Substring(2);
		}
	}

	// the object of an owner's field: a GameObject, or the object of a component
	static GameObject Field(Component owner, string field)
	{
		// Only public instance fields are read. A Component value gives its GameObject, and any
		// other value is cast to GameObject, so a field of another type throws; an unknown name
		// throws on the null FieldInfo.
		object value = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public).GetValue(owner);
		Component component = value as Component;
		return component != null ? component.gameObject : (GameObject)value;
	}

	// moves the objects of some fields under the object of another, so that they show and hide with it
	static void Nest(Component owner, string parent, params string[] fields)
	{
		Transform under = Field(owner, parent).transform;
		foreach (string field in fields)
		{
			// Setting transform.parent moves each field's object under the parent field's object,
			// so it becomes inactive whenever that object is.
			Field(owner, field).transform.parent = under;
		}
	}

	// makes the object of a field a button that calls the owner's method, named after the field
	static void Press(Component owner, string field, string method)
	{
		GameObject go = Field(owner, field);
		// Drops the first two characters, so m_EquipButton becomes "EquipButton", the name a click
		// command then uses.
		go.name = field.Substring(2);
		OnClick(go, owner.gameObject, method);
	}
}
