// Stand-in for NGUI's NGUIMath (NGUI replacement for running the game outside Unity).
using UnityEngine;

public static class NGUIMath
{

	public static Rect ConvertToTexCoords(Rect rect, int width, int height)
	{
		Rect final = rect;
		if (width != 0f && height != 0f)
		{
			final.xMin = rect.xMin / width;
			final.xMax = rect.xMax / width;
			final.yMin = 1f - rect.yMax / height;
			final.yMax = 1f - rect.yMin / height;
		}
		return final;
	}

	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		Vector2 v = Vector2.zero;
		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom)
		{
			v.x = 0.5f;
		}
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight)
		{
			v.x = 1f;
		}
		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right)
		{
			v.y = 0.5f;
		}
		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight)
		{
			v.y = 1f;
		}
		return v;
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive)
	{
		return CalculateRelativeWidgetBounds(trans, trans, considerInactive);
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		return CalculateRelativeWidgetBounds(relativeTo, content, false);
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive)
	{
		if (relativeTo == null || content == null)
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}
		bool found = false;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>(considerInactive))
		{
			if (!considerInactive && !w.enabled)
			{
				continue;
			}
			foreach (Vector3 corner in w.worldCorners)
			{
				Vector3 v = relativeTo.InverseTransformPoint(corner);
				if (!found)
				{
					b = new Bounds(v, Vector3.zero);
					found = true;
				}
				else
				{
					b.Encapsulate(v);
				}
			}
		}
		return b;
	}

	public static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
	{
		Vector2 offset = Vector2.zero;
		float contentX = maxRect.x - minRect.x;
		float contentY = maxRect.y - minRect.y;
		float areaX = maxArea.x - minArea.x;
		float areaY = maxArea.y - minArea.y;
		if (contentX > areaX)
		{
			if (minRect.x > minArea.x)
			{
				offset.x = minArea.x - minRect.x;
			}
			else if (maxRect.x < maxArea.x)
			{
				offset.x = maxArea.x - maxRect.x;
			}
		}
		else
		{
			if (minRect.x < minArea.x)
			{
				offset.x = minArea.x - minRect.x;
			}
			else if (maxRect.x > maxArea.x)
			{
				offset.x = maxArea.x - maxRect.x;
			}
		}
		if (contentY > areaY)
		{
			if (maxRect.y < maxArea.y)
			{
				offset.y = maxArea.y - maxRect.y;
			}
			else if (minRect.y > minArea.y)
			{
				offset.y = minArea.y - minRect.y;
			}
		}
		else
		{
			if (maxRect.y > maxArea.y)
			{
				offset.y = maxArea.y - maxRect.y;
			}
			else if (minRect.y < minArea.y)
			{
				offset.y = minArea.y - minRect.y;
			}
		}
		return offset;
	}
}
