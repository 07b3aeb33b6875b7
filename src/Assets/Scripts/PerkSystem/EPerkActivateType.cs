public enum EPerkActivateType
{
	/// <summary>
	/// Activate is zero, so unset perks use normal activation.
	/// </summary>
	Activate,	//normal behaviour
	Throw		//throw it on the surface that you're at
}
