/*
 * Plain record of one friend's identity, progress and avatar. Fields start as placeholder strings
 * or zero. AssignDefaultAvatar overwrites texAvatar with the backend's default picture for
 * iDefaultAvatar.
 */
using UnityEngine;

public class PTBackEndFriend
{
	// Members - Public
	public int				iDefaultAvatar;
	public bool				bHasDefaultAvatar					= true;
	
	public bool				bIsLocalPlayer;
	
	public string			strUID								= "NULL";
	public string			strDisplayName						= "UNKNOWN";
	public string			strFacebookID						= string.Empty;
	public string			strGameCenterID						= string.Empty;
	
	public int				iProgressChallenge;
	public int				iProgressLevel;
	public Texture2D		texAvatar;

	public string			strScoreBeatMission;
	
	public void AssignDefaultAvatar()
	{
		texAvatar = PTBackEnd.GetDefaultAvatar(iDefaultAvatar);
	}

}
