// Stand-in for NGUI's UIScrollView (NGUI replacement for running the game outside Unity); it moves its content with the panel's clip offset, without momentum.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
	}

	public Movement movement = Movement.Horizontal;

	UIPanel mPanel;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
			{
				mPanel = GetComponent<UIPanel>();
				if (mPanel == null)
				{
					mPanel = gameObject.AddComponent<UIPanel>();
				}
			}
			return mPanel;
		}
	}

	public Bounds bounds
	{
		get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); }
	}

	public bool canMoveHorizontally
	{
		get { return movement == Movement.Horizontal; }
	}

	public bool canMoveVertically
	{
		get { return movement == Movement.Vertical; }
	}

	/// <summary>
	/// The instant argument is ignored here: the content always moves at once, where NGUI springs
	/// it into place over time when instant is false.
	/// </summary>
	public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
	{
		Bounds b = bounds;
		if (b.size == Vector3.zero)
		{
			return false;
		}
		Vector4 clip = panel.finalClipRegion;
		Vector2 softness = panel.clipping == UIDrawCall.Clipping.SoftClip ? panel.clipSoftness : Vector2.zero;
		float hx = clip.z * 0.5f - softness.x;
		float hy = clip.w * 0.5f - softness.y;
		Vector2 offset = NGUIMath.ConstrainRect(
			new Vector2(b.min.x, b.min.y), new Vector2(b.max.x, b.max.y),
			new Vector2(clip.x - hx, clip.y - hy), new Vector2(clip.x + hx, clip.y + hy));
		if (!horizontal || !canMoveHorizontally)
		{
			offset.x = 0f;
		}
		if (!vertical || !canMoveVertically)
		{
			offset.y = 0f;
		}
		if (offset.sqrMagnitude > 0.1f)
		{
			MoveRelative(new Vector3(offset.x, offset.y, 0f));
			return true;
		}
		return false;
	}

	public virtual void SetDragAmount(float x, float y)
	{
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y)
		{
			return;
		}
		Vector4 clip = panel.finalClipRegion;
		float hx = clip.z * 0.5f;
		float hy = clip.w * 0.5f;
		float left = b.min.x + hx;
		float right = b.max.x - hx;
		float bottom = b.min.y + hy;
		float top = b.max.y - hy;
		if (panel.clipping == UIDrawCall.Clipping.SoftClip)
		{
			left -= panel.clipSoftness.x;
			right += panel.clipSoftness.x;
			bottom -= panel.clipSoftness.y;
			top += panel.clipSoftness.y;
		}
		float ox = Mathf.Lerp(left, right, x);
		float oy = Mathf.Lerp(top, bottom, y);
		Vector3 move = Vector3.zero;
		if (canMoveHorizontally)
		{
			move.x = clip.x - ox;
		}
		if (canMoveVertically)
		{
			move.y = clip.y - oy;
		}
		MoveRelative(move);
	}

	public void ResetPosition()
	{
		if (NGUITools.GetActive(this))
		{
			SetDragAmount(0f, 0f);
		}
	}

	public void FocusOnItemX(float x)
	{
		UIGrid grid = GetComponentInChildren<UIGrid>();
		Transform content = grid != null ? grid.transform : transform;
		Vector3 itemPos = transform.InverseTransformPoint(content.TransformPoint(new Vector3(x, 0f, 0f)));
		Vector4 clip = panel.finalClipRegion;
		MoveRelative(new Vector3(clip.x - itemPos.x, 0f, 0f));
		RestrictWithinBounds(true, true, false);
	}

	public virtual void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		Vector2 co = panel.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		panel.clipOffset = co;
	}
}
