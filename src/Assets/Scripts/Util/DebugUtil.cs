using UnityEngine;

/// <summary>
///  Assertions that report a failure in the log and let the game carry on
/// </summary>
public class DebugUtil
{
	public static void Assert(bool bCondition)
	{
		if (!bCondition)
		{
			Debug.LogError("Assert failed!");
		}
	}

	public static void Assert(bool bCondition, string strMessage)
	{
		if (!bCondition)
		{
			Debug.LogError("Assert failed: " + strMessage);
		}
	}
}
