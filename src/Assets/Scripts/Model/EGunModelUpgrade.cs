/*
 * Three gun model upgrade slots; Body is zero, so it is the default.
 */
using UnityEngine;

public enum EGunModelUpgrade
{
	Body,
	Clip,	
	Sights
};
