// Stand-in for NGUI's TweenScale (NGUI replacement for running the game outside Unity).
using UnityEngine;

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	public bool updateTable = false;

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		// updateTable here repositions a parent UIGrid, whereas NGUI's TweenScale repositions a
		// parent UITable.
		value = from * (1f - factor) + to * factor;
		if (updateTable)
		{
			UIGrid grid = NGUITools.FindInParents<UIGrid>(gameObject);
			if (grid != null)
			{
				grid.repositionNow = true;
			}
		}
	}

	public override void SetStartToCurrentValue()
	{
		from = value;
	}

	public override void SetEndToCurrentValue()
	{
		to = value;
	}
}
