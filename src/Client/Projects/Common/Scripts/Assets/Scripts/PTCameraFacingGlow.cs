/*
 * Keeps a glow facing the camera and places it between its parent and the camera, both in play
 * mode and in the editor. Start takes the camera from an assigned object, and Update falls back to
 * the main camera.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PTCameraFacingGlow : MonoBehaviour 
{
#region public fields
	public bool Rotate = false;
	public float RotationSpeed = 0.0f;
	public GameObject m_Camera;
	public float DistanceForward = 1.0f;
#endregion

#region protected members
	protected float m_fAngle = 0.0f;
	protected Camera m_Cam;
#endregion

#region unity operations
    // Use this for initialization
    void Start() 
	{
		if (m_Camera != null)
		{
			m_Cam = m_Camera.camera;
		}
	}

    // Update is called once per frame
    void Update() 
	{
		if (m_Cam == null)
		{
			m_Cam = Camera.main;
		}

		if (m_Cam != null && transform.parent != null)
		{
			transform.LookAt(m_Cam.transform.position);

			float fDistToCam = (m_Cam.transform.position - transform.parent.position).magnitude;
			// Half the distance caps the offset, so the glow stays short of the camera. With the
			// camera 1.2 away and DistanceForward 1, the offset is 0.6.
			float fForward = Mathf.Min(fDistToCam * 0.5f, DistanceForward);
			transform.position = transform.parent.position + transform.forward * fForward;

			if (Rotate)
			{
				m_fAngle += RotationSpeed * Time.deltaTime;
				// LookAt resets the orientation every frame, so the roll applied here is the
				// accumulated angle itself.
				transform.Rotate(transform.forward, m_fAngle);
			}
		}
    }
#endregion
}
