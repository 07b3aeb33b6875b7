using UnityEngine;

/// <summary>Weapon mod stat types.</summary>
public enum EWeaponModStatType
{
	/// <summary>The damage.</summary>
	Damage,	
	
	/// <summary>The head shot damage.</summary>
	HeadShotDamage,	
	
	/// <summary>The reload.</summary>
	Reload,	
	
	/// <summary>The combo extend.</summary>
	ComboExtend,	
	
	/// <summary>The count.</summary>
	Count	
};
