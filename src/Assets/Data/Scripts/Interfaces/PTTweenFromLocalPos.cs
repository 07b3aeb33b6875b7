/*
 * Tweens the local position linearly from localTweenFrom to the position the object held at its
 * first tween update.
 */
using UnityEngine;

/// <summary>
/// Tween the object's position.
/// </summary>

[AddComponentMenu("BravaDex/NGUI Extensions/Tween/PTTweenFromLocalPos")]
public class PTTweenFromLocalPos : UITweener
{
    public bool parentWhenFinished;
    public Vector3 localTweenFrom;

    private bool firstTime = true;
    private Vector3 localTweenTo;

    private Transform mTrans;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        if (firstTime)
        {
            // The first update records the current position as the end point.
            localTweenTo = this.transform.localPosition;
            mTrans = transform;
            firstTime = false;
        }

        mTrans.localPosition = localTweenFrom * (1f - factor) + localTweenTo * factor;
        
    }
}
