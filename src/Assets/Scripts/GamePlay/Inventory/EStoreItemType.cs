/// <summary>
/// Invalid is last, with value 5, so a default-initialized value is Upgrade, not Invalid.
/// </summary>
public enum EStoreItemType
{
	Upgrade,
	Consumable,
	Durable,
	Weapon,
	Perk,
	Invalid
}
