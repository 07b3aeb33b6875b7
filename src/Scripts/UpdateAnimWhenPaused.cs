/*
 * While the time scale is zero, advances each enabled animation state by real frame time.
 */
using UnityEngine;

public class UpdateAnimWhenPaused : MonoBehaviour 
{
	void Update ()
    {
		if( Time.timeScale == 0 )
		{
			foreach(AnimationState state in animation)
			{
				if( state.enabled )
				{
					state.time += RealTime.deltaTime;
				}
			}
		}
	}
}
