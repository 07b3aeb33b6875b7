/// <summary>
/// Visible only within its assembly; Intro is zero, so it is the default state.
/// </summary>
internal enum EGameState
{
	Intro,
	Gameplay,
	Paused,
	Results,
	Preload
}
