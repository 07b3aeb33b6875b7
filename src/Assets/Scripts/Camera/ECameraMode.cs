/// <summary>
/// Camera modes; Gameplay is zero, so it is the default value.
/// </summary>
public enum ECameraMode
{
	Gameplay,
	KillCam
}
