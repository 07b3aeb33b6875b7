// Stand-in for NGUI's UIRoot (NGUI replacement for running the game outside Unity).
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public enum Scaling
	{
		PixelPerfect,
		FixedSize,
		FixedSizeOnMobiles,
	}

	public static List<UIRoot> list = new List<UIRoot>();

	public Scaling scalingStyle = Scaling.PixelPerfect;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	public int activeHeight
	{
		get
		{
			if (scalingStyle == Scaling.FixedSize)
			{
				return manualHeight;
			}
			if (scalingStyle == Scaling.FixedSizeOnMobiles && IsMobile())
			{
				return manualHeight;
			}
			int h = Mathf.Max(2, Screen.height);
			if (h < minimumHeight)
			{
				return minimumHeight;
			}
			if (h > maximumHeight)
			{
				return maximumHeight;
			}
			return h;
		}
	}

	static bool IsMobile()
	{
		return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
	}

	void OnEnable()
	{
		list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	void Start()
	{
		UpdateScale();
	}

	void Update()
	{
		UpdateScale();
	}

	public void UpdateScale()
	{
		float size = 2f / activeHeight;
		Vector3 ls = transform.localScale;
		if (Mathf.Abs(ls.x - size) > float.Epsilon || Mathf.Abs(ls.y - size) > float.Epsilon || Mathf.Abs(ls.z - size) > float.Epsilon)
		{
			transform.localScale = new Vector3(size, size, size);
		}
	}
}
