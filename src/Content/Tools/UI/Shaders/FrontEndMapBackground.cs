using UnityEngine;

public class FrontEndMapBackground : MonoBehaviour 
{

	
	public GameObject AttachedTo;
	public float	ScrollRate = 0.25f;
	
	Vector3			m_vInitialPos;
	Vector3			m_vInitialCamPos;
	
	void Awake()
	{
		if (AttachedTo)
		{
			// Dividing by this object's own x scale converts world positions into local units. The
			// starting offsets are captured once here.
			m_vInitialCamPos = AttachedTo.transform.position / transform.lossyScale.x;
			m_vInitialPos = transform.localPosition;
		}
	}
	
	
	// Update is called once per frame
	void Update () 
	{
		if (AttachedTo)
		{
			Vector3 pos = AttachedTo.transform.position / transform.lossyScale.x;
			pos -= m_vInitialCamPos;
			// A ScrollRate of 0.25 makes x follow 75% of the attached object's movement. Z follows
			// fully.
			pos.x *= (1.0f - ScrollRate);
			// don't scroll this, it has its own distribution
			pos.y = 0f;
			
			transform.localPosition = m_vInitialPos + pos;
		}
	}
}
