/*
 * Tints a particle system's material with the light-probe colour at its position. It samples once
 * at start, then either every frame or only after moving far enough.
 */
using UnityEngine;

public class PTLitParticleSystem : MonoBehaviour
{
    #region public members
    public bool m_SamplePerFrame;
#endregion

#region private members
	private Vector3 m_vLastSamplePos = Vector3.zero;
#endregion

// Use this for initialization
void Start () 
    {
	    SampleLightProbes();
    }

    void Update()
    {
        if (m_SamplePerFrame)
        {
            SampleLightProbes();
        }
        else
        {
            // 0.7 is a squared distance, so a new sample needs about 0.84 units of movement since
            // the last one.
            if (((transform.position - m_vLastSamplePos).sqrMagnitude) > 0.7f)
            {
                SampleLightProbes();
            }
        }
    }

    void SampleLightProbes()
    {
        m_vLastSamplePos = transform.position;
        Vector3 vCol = LightProbeUtil.SampleLightProbesUp(m_vLastSamplePos, renderer);
        // Only the colour channels change; the material's alpha is kept.
        renderer.material.color = new Color(vCol.x, vCol.y, vCol.z, renderer.material.color.a);
    }
}
