using UnityEngine;

/// <summary>
/// Pushes entire object behind its parent, away from the camera, so the parent
/// is drawn over it.
/// </summary>
[ExecuteInEditMode]
public class PTOutlinePushBack : MonoBehaviour
{
    public GameObject m_Camera;
    public float DistanceBack = 0.1f;

    protected Camera m_Cam;

    void Start()
    {
        if(m_Camera != null)
        {
            m_Cam = m_Camera.camera;
        }        
    }

	void Update ()
    {
        // Falls back to the main camera each frame until one is found. This also runs in the
        // editor.
        if(m_Cam == null)
        {
            m_Cam = Camera.main;
        }

        if(m_Cam != null && transform.parent != null)
        {
            Vector3 v = transform.parent.position - m_Cam.transform.position;
            v.Normalize();
            // Placed DistanceBack beyond the parent along the camera-to-parent line, so it stays
            // behind the parent from any viewpoint.
            transform.position = transform.parent.position + (v * DistanceBack);
        }        
	}
}
