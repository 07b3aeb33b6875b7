/*
 * Scales a hit box by its distance from the gameplay camera, through an ease curve, from zero size
 * at ZeroSizeDist to full size at FullSizeDist.
 */
using UnityEngine;

public class PTExtendedHitBox : RalviTorObject 
{
	public float FullSizeDist = 5.0f;
	public float ZeroSizeDist;

	private Vector3 m_vInitialScale;

	/// <summary>
	/// Starting at -1 makes the first ratio negative, so the first frame always applies a scale.
	/// </summary>
	private float m_fCurrentScale = -1.0f;

	// Use this for initialization
	public override void Start () 
	{ 	
		base.Start();

		if (collider.enabled)
        {
		    renderer.enabled = Globals.DebugRenderingEnabled();
        }
		
		
		m_vInitialScale = transform.localScale;
	}
	
	public override void Update () 
	{ 
		base.Update();

		Camera cam = m_Gameplay.GetCamera();
		
		if (cam != null)
		{
			float fDistFromCam = (transform.position - cam.transform.position).magnitude;

			float fScale = MathUtil.Clamp((fDistFromCam - ZeroSizeDist) / (FullSizeDist - ZeroSizeDist), 0.0f, 1.0f);

			fScale = MathUtil.EaseIn(fScale);

			float fRatio = fScale / m_fCurrentScale;

			// Changes under 10% are skipped. Going from zero to any size gives an infinite ratio
			// and applies, while zero to zero gives NaN and leaves the scale alone.
			if (fRatio < 0.9f || fRatio > 1.1f)
			{
				m_fCurrentScale = fScale;
				transform.localScale = m_vInitialScale * fScale;
			}
		}
	}
}
