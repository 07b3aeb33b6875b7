// Stand-in for NGUI's UIAnchor (NGUI replacement for running the game outside Unity).
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	[System.NonSerialized]
	public Camera uiCamera = null;

	[System.NonSerialized]
	public GameObject container = null;

	public Vector2 relativeOffset = Vector2.zero;

	bool mStarted = false;

	void Start()
	{
		mStarted = true;
		Update();
	}

	void Update()
	{
		if (!mStarted)
		{
			return;
		}
		bool done = false;
		UIWidget wc = container != null ? container.GetComponent<UIWidget>() : null;
		if (wc != null)
		{
			done = AnchorToWidget(wc);
		}
		else
		{
			if (uiCamera == null)
			{
				uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
			}
			if (uiCamera != null)
			{
				done = AnchorToCamera(uiCamera);
			}
		}
		if (done)
		{
			// The stub always disables itself after the first placement. NGUI's UIAnchor does so
			// only when runOnlyOnce is set, which is its default.
			enabled = false;
		}
	}

	bool AnchorToWidget(UIWidget wc)
	{
		Transform parent = transform.parent;
		Vector3[] corners = wc.worldCorners;
		float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
		for (int i = 0; i < 4; ++i)
		{
			Vector3 p = parent != null ? parent.InverseTransformPoint(corners[i]) : corners[i];
			minX = Mathf.Min(minX, p.x);
			minY = Mathf.Min(minY, p.y);
			maxX = Mathf.Max(maxX, p.x);
			maxY = Mathf.Max(maxY, p.y);
		}
		Vector3 v = transform.localPosition;
		// The stub always centres on the target plus relativeOffset, with no side to choose and no
		// pixel offset, unlike NGUI's UIAnchor.
		v.x = (minX + maxX) * 0.5f + relativeOffset.x * (maxX - minX);
		v.y = (minY + maxY) * 0.5f + relativeOffset.y * (maxY - minY);
		if (transform.localPosition != v)
		{
			transform.localPosition = v;
		}
		return true;
	}

	bool AnchorToCamera(Camera cam)
	{
		Rect rect = cam.pixelRect;
		if (rect.width <= 0f || rect.height <= 0f)
		{
			return false;
		}
		Vector3 v = new Vector3(
			(rect.xMin + rect.xMax) * 0.5f + relativeOffset.x * rect.width,
			(rect.yMin + rect.yMax) * 0.5f + relativeOffset.y * rect.height,
			0f);
		if (cam.orthographic)
		{
			v.x = Mathf.Round(v.x);
			v.y = Mathf.Round(v.y);
		}
		v.z = cam.WorldToScreenPoint(transform.position).z;
		v = cam.ScreenToWorldPoint(v);
		if (transform.position != v)
		{
			transform.position = v;
		}
		return true;
	}
}
