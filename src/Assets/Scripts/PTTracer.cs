using UnityEngine;

public class PTTracer : PTPoolable
{
	private float m_fDistTravelled = 0.0f;
	private int m_iFramesActive = 0;
	private float m_fLength = 1.0f;
	private float m_fTracerLength = 8.0f;
	
	public GameObject TrailMesh;
	
	/// <summary>
	/// A negative value means no override. Otherwise the first 4 frames pin the travelled distance
	/// to this value.
	/// </summary>
	private static float s_fTracerDistanceOverride = -1.0f;
	static public void SetTracerDistanceOverride(float fDist = -1.0f)
	{
		s_fTracerDistanceOverride = fDist;
	}
	
	override public void OnAllocFromPool()
	{
		m_iFramesActive = 0;
	}

	public void Despawn()
	{
		PTPoolManager.ReturnToPool(gameObject);
	}

	public void Init(Vector3 vSrc, Vector3 vDst)
	{
		// Determine the length of the tracer
		Vector3 vDst_vSrc = vDst - vSrc;
		m_fLength = vDst_vSrc.magnitude;
		
		// Scale the length of the tracer mesh
		float meshXscale = TrailMesh.transform.localScale.x;
		// The shot length goes on local Y scale, and the mesh is moved forward half that length so
		// it spans source to destination.
		TrailMesh.transform.localScale = new Vector3(meshXscale, m_fLength, 1.0f);
		 
		// Scale the forward position of the tracer mesh so that it starts where it should
		Vector3 localPos = TrailMesh.transform.localPosition;
		localPos.z = m_fLength * 0.5f;
		TrailMesh.transform.localPosition = localPos;
		
		// Move ourselves in line with the source and head towards the destination
		transform.position = vSrc;
		transform.LookAt(vDst);
		
		// Now aim ourselves correctly towards the camera
		Reorient();
				
		// Reset travel state
		m_fDistTravelled = 0.0f;
		m_iFramesActive = 0;
	}
	
	public void Update()
	{
		// Move tracer texture along at the appropriate rate unless an override has been established for the first frames
		if((s_fTracerDistanceOverride < 0.0f) || 		(m_iFramesActive >= 4))
		{
			// Once the override frames are over, the texture advances at 80 units per second.
			m_fDistTravelled 		+= Time.deltaTime * 80.0f;
			m_iFramesActive 		++;
		}
		else
		{
			m_fDistTravelled 		= s_fTracerDistanceOverride;
			m_iFramesActive 		++;
		}
		
		// Have we travelled far enough to kill us off?
		if (m_fDistTravelled > m_fLength + m_fTracerLength)
		{
			PTPoolManager.ReturnToPool(gameObject);
			return;
		}
		
		// Nope...
		Vector4 v4ScrollTexOfsScale = new Vector4(1.0f, 0.0f, 1.0f, 0.0f);
		float normTracerLength 		= m_fLength / m_fTracerLength;
		v4ScrollTexOfsScale.z 		= normTracerLength;
		// The offset is in tracer lengths. It starts at +1 (distance 0, length 8) and falls as the
		// tracer travels.
		v4ScrollTexOfsScale.w 		= -((m_fDistTravelled - m_fTracerLength) / m_fTracerLength);
		
		TrailMesh.renderer.material.SetVector("_ScrollTexOfsScale", v4ScrollTexOfsScale);
		Reorient();
	}
	
	private void Reorient()
	{
		Vector3 dir = Gameplay.GetInstance().GetPlayer().GetCamera().transform.position - transform.position;
		dir.Normalize();
		// Keeps forward along the shot and rolls so the mesh faces the camera.
		transform.LookAt(transform.position + transform.forward, dir);
	}
}
