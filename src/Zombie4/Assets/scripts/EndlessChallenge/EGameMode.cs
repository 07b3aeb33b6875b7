/// <summary>
/// Two game modes; ShootingGallery is zero, so it is the default.
/// </summary>
public enum EGameMode
{
	ShootingGallery,
	EndlessChallenge
}
