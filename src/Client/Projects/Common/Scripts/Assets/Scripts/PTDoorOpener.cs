/*
 * Plays a door's animations forward when activated, and once a countdown runs out, plays them
 * backward from the end to close the door.
 */
using UnityEngine;

public class PTDoorOpener : MonoBehaviour
{
#region public fields
    public float m_TimeUntilClose = 4.0f;
#endregion

#region private members
    protected float m_fCloseTimer = 0.0f;
#endregion

    public void Activate()
    {
        foreach (AnimationState state in animation)
        {
            state.speed = 1.0f;
            state.weight = 1.0f;
            state.enabled = true;
        }

        // Calling Activate again while the door is open restarts the full countdown, four seconds
        // by default.
        m_fCloseTimer = m_TimeUntilClose;
    }

    public void Update()
    {
        if (m_fCloseTimer > 0.0f)
        {
            m_fCloseTimer -= Time.deltaTime;
            if (m_fCloseTimer <= 0.0f)
            {
                m_fCloseTimer = 0.0f;
                foreach (AnimationState state in animation)
                {
                    // A negative speed from normalized time 1 runs each clip from its last frame
                    // back to its first.
                    state.speed = -1.0f;
                    state.normalizedTime = 1.0f;
                    state.weight = 1.0f;
                    state.enabled = true;
                }
            }
        }
    }
}
