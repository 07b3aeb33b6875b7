// Stand-in for NGUI's UIRect, the common base of UIWidget and UIPanel (NGUI replacement for running the game outside Unity).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	public abstract float finalAlpha { get; }

	public GameObject cachedGameObject
	{
		get { return gameObject; }
	}

	public Transform cachedTransform
	{
		get { return transform; }
	}

	public UIRect parent
	{
		get
		{
			Transform t = transform.parent;
			return t != null ? NGUITools.FindInParents<UIRect>(t) : null;
		}
	}

	public UIRoot root
	{
		get { return NGUITools.FindInParents<UIRoot>(transform); }
	}
}
