using UnityEngine;

/// <summary>
/// Renders the front-end weapon model into one render texture shared by three materials. Without
/// Unity Pro, the materials get a 1x1 transparent texture and the camera stays off.
/// </summary>
public class FrontEndWeaponRenderToTexture : MonoBehaviour
{
	public Camera                 WeaponCamera;
	public Material               WeaponMtl = null;
	public Material               WeaponMtlSmall = null;
	public Material               WeaponReflectionMtl = null;

	// NOTE: to animate the model, we can rely on the fact that there's some spin nodes, which we can use as an anchor
	//   to fix our camera position to be offset of
	// pertinent node = weapon01_FrontEnd/SpinNode/PivotNode
	public GameObject             m_WeaponSpinNode;
	public GameObject             m_WeaponPivotNode;

	// System
	private RenderTexture m_RenderTex = null;

	void Awake ()
	{
		if (Globals.IsUnityPro())
		{
			// force 512x512 for performance on lower end devices
			if ( (PerformanceManager.GetGPUPerfLevel() <= PerformanceManager.EPerformanceLevel.Medium)
             &&  (PerformanceManager.GetCPUPerfLevel() <  PerformanceManager.EPerformanceLevel.High) 
             &&	 (Screen.width<1024)
			   )
			{
				// Uses 512x512 only when the GPU level is Medium or lower, the CPU level is below
				// High and the screen is narrower than 1024. Otherwise it uses 1024x512.
				m_RenderTex = new RenderTexture(512, 512, 32, RenderTextureFormat.ARGB32);
			}
			else
			{
				m_RenderTex = new RenderTexture(1024, 512, 32, RenderTextureFormat.ARGB32);
			}

			if (PerformanceManager.GetGPUPerfLevel() >= PerformanceManager.EPerformanceLevel.High)
			{
				// Only High GPU levels get 2x antialiasing. It is set here, before the camera
				// first renders into the texture.
				m_RenderTex.antiAliasing = 2;
			}

			WeaponCamera.targetTexture = m_RenderTex;
			WeaponMtl.mainTexture = m_RenderTex;
			WeaponMtlSmall.mainTexture = m_RenderTex;
			WeaponReflectionMtl.mainTexture = m_RenderTex;

			WeaponCamera.enabled = true;
			// The aspect is fixed at 2:1 in both cases, matching the 1024x512 shape rather than
			// the screen.
			WeaponCamera.aspect = 2.0f;
		}
		else
		{
			// One fully transparent pixel, so the weapon materials draw nothing instead of a stale
			// texture.
			Texture2D tex = new Texture2D( 1, 1, TextureFormat.ARGB32, false );
			Color      col = new Color( 0.0f, 0.0f, 0.0f, 0.0f );
			tex.SetPixels( new Color[] {col} );
			tex.Apply( );

			WeaponMtl.mainTexture = tex;
			WeaponMtlSmall.mainTexture = tex;
			WeaponReflectionMtl.mainTexture = tex;
			WeaponCamera.enabled = false;
		}

		// default
		gameObject.SetActive (false);
	}

	public void OnDestroy()
	{
		// The camera and the shared materials are unbound before the texture is destroyed, so none
		// of them keep pointing at it.
		WeaponCamera.targetTexture = null;
		WeaponMtl.mainTexture = null;
		WeaponMtlSmall.mainTexture = null;
		WeaponReflectionMtl.mainTexture = null;
		Object.Destroy(m_RenderTex);
		m_RenderTex = null;
	}

	/// <summary>
	/// Centres the weapon on the spin node and pulls this object back until the weapon's bounds fit
	/// the camera's field of view. Does nothing for a null model.
	/// </summary>
	public void Align3DWeaponAndCamera( FrontEndWeaponModel weaponModel )
	{	
		if (weaponModel != null)
		{
			GameObject rootGO = weaponModel.GetRootNode();

			// save weapon rotation
			Quaternion previousSpinNodeLocalRotation = m_WeaponSpinNode.transform.localRotation;

			// reset rotation on spin and pitch nodes back to identity
			m_WeaponSpinNode.transform.localRotation	= Quaternion.identity;
			// Both rotations are zeroed so the bounds are measured in the unrotated pose;
			// otherwise the spin angle would shift the centre.
			m_WeaponPivotNode.transform.localRotation	= Quaternion.identity;

			// move it back to local zero pos, so we can determine the change in position due to the spin node
			rootGO.transform.localPosition = Vector3.zero;
			// centre hand-baked weapon on spin node/camera
			Bounds renderBounds	= SceneUtil.GetRenderBoundsRecursive( rootGO );
			// Bounds were taken with the root at local zero, so subtracting their centre puts the
			// render centre on the spin node.
			rootGO.transform.localPosition = m_WeaponSpinNode.transform.position - renderBounds.center;
			
			// restore rotation
			m_WeaponSpinNode.transform.localRotation = previousSpinNodeLocalRotation;

			// the node only seems to bank left over, and pitches down, so set those values so we see the pretty side of the weapon 
			m_WeaponPivotNode.transform.localRotation	= Quaternion.Euler( 5.0f, 0.0f, -5.0f );

			// set the camera position based on weapon bounds + field of view
			float rightSize	= Mathf.Max( renderBounds.extents.x, renderBounds.extents.z );		// X & Z match, as we spin about Y axis
			float upSize	= renderBounds.extents.y;
			// Example: extents x=1.0, y=0.3, z=0.8 give rightSize 1.0 and upSize*2.5 = 0.75, so
			// viewSize 1.0 and halfSize 0.25. At a 60 degree FOV, dist = 0.25/tan(30) = 0.433,
			// times 2.75 = 1.19.
			float viewSize  = Mathf.Max( upSize*2.5f, rightSize );								// weapon is not as tall as it is wide
			float halfSize	= viewSize*0.25f;

			// fit in to half FOV
			float fov = WeaponCamera.fieldOfView;
			float dist = halfSize / Mathf.Tan(fov*0.5f *Mathf.Deg2Rad);
			dist *= 2.75f;			// margin/zoom factor
			// This object is moved back along its local -Z axis; the weapon itself is not moved
			// here.
			transform.localPosition = new Vector3(0, 0, -dist);
		}
	}

	public GameObject GetWeaponPivotNode()
	{
		return m_WeaponPivotNode;
	}
}
