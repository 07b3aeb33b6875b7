/*
 * Interface that supplies a friend's avatar texture, level and display name.
 */
using UnityEngine;

public interface PTFriendOnMap
{
	Texture2D GetAvatar();
	int GetLevel();
	string GetDisplayName();
};
