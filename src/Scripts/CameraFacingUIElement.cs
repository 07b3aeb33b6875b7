using UnityEngine;

/// <summary>
/// Turns this object to match the camera's orientation every frame, so text on it reads square-on
/// from the view.
/// </summary>
public class CameraFacingUIElement : MonoBehaviour 
{
	public GameObject	m_Camera;		// GameObject who's transform we will face
	
	protected Camera	m_Cam;			// Used in the case that we don't, by default, have a GameObject set
	
	void Start () 
	{
		if( m_Camera != null )
		{
			m_Cam = m_Camera.camera;	// If a camera isn't found in Update, we'll use this
		}
	}
	
	void Update () 
	{
		// Sometimes the camera gets overridden and while the AllSeeing camera is active we don't want to follow it, so double check here
		if( m_Cam == null )
		{
			// Reached only when m_Camera was unset or had no camera; Camera.main is kept for later
			// frames.
			m_Cam = Camera.main;
		}
		
		// Use a LookAt, extended out a bit, so that it always faces the camera. Could do it without a lookat but this is less
		// scary if you find this script isn't quite doing what you expect.
		// Made use of the transform.parent, so long as it isn't null. This means we can stick this script to a
		// child object for projective 3D text, and also then not have it have a single point of origin, we instead use LookAt
		// to replace an object's rotation. 
		if( m_Cam != null && transform.parent != null )
		{
			// Aim one unit along the camera's forward from our own position, so the element lies
			// parallel to the view plane and does not turn toward the camera's position.
			Vector3 vLookAt = transform.position + m_Cam.transform.forward;
			transform.LookAt( vLookAt, m_Cam.transform.up );
		}
	}
}
