/*
 * Shows one friend's avatar, name and level on a map marker, and Show can be called again and
 * again for different friends. The last shown name and level are cached so labels are rewritten
 * only when a value changes, and the name and level widgets are hidden when there is nothing to
 * show.
 */
using UnityEngine;

public class FrontEndMapFriend : MonoBehaviour {


	public UITexture profilePic;
	public GameObject levelGroup;
	public UILabel level;
	public UILabel playerName;

	protected int m_iDisplayedLevel = -1;
	protected string m_strDisplayedName = string.Empty;

	public void Show(PTFriendOnMap friend)
	{
		Texture2D avatarTexture = friend.GetAvatar();

		if( profilePic.material.mainTexture != avatarTexture )
		{
			Material portraitFrameMat = profilePic.material;
			// The material is copied so that other widgets sharing the original material do not
			// switch to this avatar too.
			Material uniqueMat = new Material(portraitFrameMat);

			uniqueMat.mainTexture = avatarTexture;
			profilePic.material = uniqueMat;
		}
		
		int lLevel = friend.GetLevel();
		string lName = friend.GetDisplayName();
		// A null or empty name hides the name label instead of showing a blank one.
		if(lName == null || lName == string.Empty)
		{
			if(playerName.gameObject.activeSelf)
			{
				NGUITools.SetActive(playerName.gameObject,false);
			}
		}
		else
		{
			if(! playerName.gameObject.activeSelf)
			{
				NGUITools.SetActive(playerName.gameObject,true);
			}
		
			if (lName != m_strDisplayedName)
			{
				// The cache holds the full name, so an unchanged long name is not re-truncated on
				// the next call.
				m_strDisplayedName = lName;
				// Names longer than 22 characters are cut to 20 plus "..."; a 25-character name is
				// shown as 23 characters.
				if(lName.Length > 22)
				{
					lName = lName.Substring(0,20) + "...";
				}			

				playerName.text = lName;
			}

		}

		// A level of 0 or below hides the whole level group.
		if (lLevel <= 0)
		{
			if( levelGroup.activeSelf )
			{
				NGUITools.SetActive(levelGroup,false);
			}

		}
		else
		{
			if (!levelGroup.activeSelf)
			{
				NGUITools.SetActive(levelGroup,true);
			}
			
			if (lLevel != m_iDisplayedLevel)
			{
				level.text = lLevel.ToString();
				m_iDisplayedLevel = lLevel;
			}
		}

	}
	
}
