// Stand-in for NGUI's NGUIMath (NGUI replacement for running the game outside Unity).
using UnityEngine;

public static class NGUIMath
{
	public static float Lerp(float from, float to, float factor)
	{
		return from * (1f - factor) + to * factor;
	}

	public static int ClampIndex(int val, int max)
	{
		return (val < 0) ? 0 : (val < max ? val : max - 1);
	}

	public static int ColorToInt(Color c)
	{
		int retVal = 0;
		retVal |= Mathf.RoundToInt(c.r * 255f) << 24;
		retVal |= Mathf.RoundToInt(c.g * 255f) << 16;
		retVal |= Mathf.RoundToInt(c.b * 255f) << 8;
		retVal |= Mathf.RoundToInt(c.a * 255f);
		return retVal;
	}

	public static Color IntToColor(int val)
	{
		float inv = 1f / 255f;
		Color c = Color.black;
		c.r = inv * ((val >> 24) & 0xFF);
		c.g = inv * ((val >> 16) & 0xFF);
		c.b = inv * ((val >> 8) & 0xFF);
		c.a = inv * (val & 0xFF);
		return c;
	}

	public static string DecimalToHex(int num)
	{
		return (num & 0xFFFFFF).ToString("X6");
	}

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

	public static Rect ConvertToPixels(Rect rect, int width, int height, bool round)
	{
		Rect final = rect;
		if (round)
		{
			final.xMin = Mathf.RoundToInt(rect.xMin * width);
			final.xMax = Mathf.RoundToInt(rect.xMax * width);
			final.yMin = Mathf.RoundToInt((1f - rect.yMax) * height);
			final.yMax = Mathf.RoundToInt((1f - rect.yMin) * height);
		}
		else
		{
			final.xMin = rect.xMin * width;
			final.xMax = rect.xMax * width;
			final.yMin = (1f - rect.yMax) * height;
			final.yMax = (1f - rect.yMin) * height;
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

	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		if (trans == null)
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}
		bool found = false;
		Bounds b = new Bounds(trans.position, Vector3.zero);
		foreach (UIWidget w in trans.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled)
			{
				continue;
			}
			foreach (Vector3 corner in w.worldCorners)
			{
				if (!found)
				{
					b = new Bounds(corner, Vector3.zero);
					found = true;
				}
				else
				{
					b.Encapsulate(corner);
				}
			}
		}
		return b;
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		return CalculateRelativeWidgetBounds(trans, trans, false);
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

	public static float SpringLerp(float strength, float deltaTime)
	{
		if (deltaTime > 1f)
		{
			deltaTime = 1f;
		}
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		deltaTime = 0.001f * strength;
		float cumulative = 0f;
		for (int i = 0; i < ms; ++i)
		{
			cumulative = Mathf.Lerp(cumulative, 1f, deltaTime);
		}
		return cumulative;
	}

	public static float SpringLerp(float from, float to, float strength, float deltaTime)
	{
		return Mathf.Lerp(from, to, SpringLerp(strength, deltaTime));
	}

	public static Vector2 SpringLerp(Vector2 from, Vector2 to, float strength, float deltaTime)
	{
		return Vector2.Lerp(from, to, SpringLerp(strength, deltaTime));
	}

	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return Vector3.Lerp(from, to, SpringLerp(strength, deltaTime));
	}

	public static Quaternion SpringLerp(Quaternion from, Quaternion to, float strength, float deltaTime)
	{
		return Quaternion.Slerp(from, to, SpringLerp(strength, deltaTime));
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
