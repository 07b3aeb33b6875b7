// Stand-in for NGUI's UIRect, the common base of UIWidget and UIPanel (NGUI replacement for running the game outside Unity).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	public abstract float finalAlpha { get; }

	public UIRoot root
	{
		get { return NGUITools.FindInParents<UIRoot>(transform); }
	}
}
