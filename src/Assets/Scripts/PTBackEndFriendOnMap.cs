/*
 * Wraps a backend friend as a PTFriendOnMap. Avatar, level and name are read from the wrapped
 * object at each call.
 */
using UnityEngine;

public class PTBackEndFriendOnMap : PTFriendOnMap
{
	public PTBackEndFriendOnMap(PTBackEndFriend f) { m_Friend = f; }
	
	public Texture2D	GetAvatar()			{ return m_Friend.texAvatar; }
	public int			GetLevel()			{ return m_Friend.iProgressLevel; }
	public string		GetDisplayName()	{ return m_Friend.strDisplayName; }
	
	// Members - Protected
	PTBackEndFriend m_Friend;

	
}
