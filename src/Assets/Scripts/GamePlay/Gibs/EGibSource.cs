/// <summary>
/// Two gib sources; Shot is zero, so it is the default.
/// </summary>
public enum EGibSource
{
	Shot,
	Explosion
}
