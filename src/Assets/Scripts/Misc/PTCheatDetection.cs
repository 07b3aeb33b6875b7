/*
 * Holds a static cheat flag that the private Save and Load persist under the "Cheat" key. The
 * public checks return false and a fixed info string whatever that flag holds.
 */
using UnityEngine;

public class PTCheatDetection : MonoBehaviour
{
	private static bool s_bFlaggedAsCheat = false;

	void Awake()
	{
	}
	
	public static bool IsDeviceCracked()
	{
		
		return false;
	}
	
	public static string GetCrackInfo()
	{
		
		return "No Crack Info";
	}
	
	public static bool HasEverBeenFlaggedACheat()
	{
		
		return false;
	}

	private static void Save()
	{
		GameData.SaveBool("Cheat", s_bFlaggedAsCheat);
	}
	
	private static void Load()
	{
		s_bFlaggedAsCheat = GameData.LoadBool("Cheat", false);
	}
}
