using UnityEngine;

/// <summary>
///  Light arriving at a point, as an RGB Vector3. There are no light probes to sample, so every point and
///  direction gets the scene's ambient light.
/// </summary>
public class LightProbeUtil
{
	public static Vector3 SampleLightProbes(Vector3 vPos, Renderer renderer, Vector3 vDir)
	{
		Color ambient = RenderSettings.ambientLight;
		return new Vector3(ambient.r, ambient.g, ambient.b);
	}

	public static Vector3 SampleLightProbesUp(Vector3 vPos, Renderer renderer)
	{
		return SampleLightProbes(vPos, renderer, Vector3.up);
	}
}
