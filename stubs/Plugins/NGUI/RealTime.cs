// Stand-in for NGUI's RealTime (NGUI replacement for running the game outside Unity).
using UnityEngine;

public class RealTime : MonoBehaviour
{

	public static float deltaTime
	{
		get { return Time.unscaledDeltaTime; }
	}
}
