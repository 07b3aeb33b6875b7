/*
 * Restarts every animation state on this object from time zero, at full weight in blend mode, the
 * first time Trigger is called; later calls do nothing, because m_bTriggered is never cleared.
 */
using UnityEngine;

public class PTTriggerableAnim : MonoBehaviour 
{
	private bool m_bTriggered;

	public void Trigger()
	{
		if (m_bTriggered == false)
		{			
            // Restart every animation state on this object.
            if (animation)
            {
                foreach (AnimationState animState in animation)
                { 
                    animState.time        = 0;
                    animState.enabled     = true;
                    animState.blendMode   = AnimationBlendMode.Blend;
                    animState.weight      = 1.0f;                                                        
                }
            }

			m_bTriggered = true;
		}
	}
}
