// Stand-in for NGUI's UICamera, the event system's state (NGUI replacement for running the game outside Unity); the host delivers OnPress/OnClick itself through SendMessage.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{

	public static List<UICamera> list = new List<UICamera>();
	public static GameObject hoveredObject;

	static GameObject mSelected;

	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value)
			{
				return;
			}
			GameObject previous = mSelected;
			mSelected = value;
			if (previous != null)
			{
				previous.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			}
			if (mSelected != null)
			{
				mSelected.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public static bool IsHighlighted(GameObject go)
	{
		return go != null && hoveredObject == go;
	}

	void OnEnable()
	{
		if (!list.Contains(this))
		{
			list.Add(this);
		}
	}

	void OnDisable()
	{
		list.Remove(this);
	}
}
