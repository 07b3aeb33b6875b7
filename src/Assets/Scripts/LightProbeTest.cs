/*
 * Each frame, tints this object's material with the light probe value sampled at its position.
 */
using UnityEngine;

public class LightProbeTest : MonoBehaviour
{
	void Update ()
    {
        Vector3 probeLight = LightProbeUtil.SampleLightProbes(transform.position, renderer, -transform.forward);

        renderer.material.color = new Color(probeLight.x, probeLight.y, probeLight.z, 1.0f);
    }
}
