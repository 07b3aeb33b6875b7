/*
 * Declares two weapon preview states, with Normal explicitly set to zero and ShowUpgrades taking
 * one.
 */
using UnityEngine;

public enum EWeaponPreviewState
{
	Normal = 0,
	ShowUpgrades
}
