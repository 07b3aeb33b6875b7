using UnityEngine;
using System;

public class PTWaypoint : MonoBehaviour
{
	public PTWaypoint	NextWaypoint;
	public float		Randomness;
	public bool			SnapToGround;	
	public float		Radius = 1.5f;
	public float 		SpeedScale;
	public Action		m_EnterAction;
	public Action		m_LeaveAction;
	
	public enum Action
	{
		None,
		Attack,
		LeapDown,
		LeapDownRoll,
		StartCrawl,
		EndCrawl,
		CowerInFear,
		Destroy,
		ForceSwipe,
	}
	
	static public bool  s_bShowOnlySelected    = false;
	static public bool  s_bShowWaypointLabels  = false;
	static public bool  s_bShowSpawnerLabels   = true;
	
	protected bool   m_bEditorDetailsVisible  = false;
	protected float  m_fRadiusSquared         = 0.0f;
	
	public void Awake()
	{
		// Cached here, so changing Radius after Awake does not affect IsPointInside.
		m_fRadiusSquared = Radius * Radius;

		if (SnapToGround)
		{
			AlignWithGround();
		}
	}
		
	public PTWaypoint GetNextWaypoint()
	{
		return NextWaypoint;
	}
	
	public bool IsPointInside(Vector3 vPos)
	{
		Vector3 vDelta   = vPos - transform.position;
		float   fDistSqr = vDelta.sqrMagnitude;
		// Points on the boundary count as inside.
		bool    bInside  = fDistSqr <= m_fRadiusSquared;
		
		return bInside;
	}
	
	public Vector3 GetRandomPointInWaypoint()
	{
		// Start with a random point in the unit circle
		Vector2 rand2 = UnityEngine.Random.insideUnitCircle;
		
		// Extent the point to be in the randomness sphere
		Vector3 vResult;
		vResult      = new Vector3();
		// Randomness scales the disc in the local XZ plane. 0 returns the centre; with Radius 1.5
		// and Randomness 0.5 the point lies within 0.75.
		vResult.x    = rand2.x * Radius * Randomness;
		vResult.z    = rand2.y * Radius * Randomness;
	
		// Rotate the result to our current orientation
		Quaternion qCurrentRotation = transform.localRotation;
		vResult = qCurrentRotation * vResult;
	
		// Translate the result to the transform location
		vResult += transform.position;
		return vResult;
	}
	
	public Action GetEnterAction()
	{
		return m_EnterAction;
	}
	
	public Action GetLeaveAction()
	{
		return m_LeaveAction;
	}
		
	public void AlignWithGround()  
	{	
		// Raycast and determine the position on the ground
		RaycastHit hit; hit = new RaycastHit();
		
		int layerNum 			   = LayerMask.NameToLayer("T4MObj");
		// Bit 0 (the Default layer) plus the T4MObj layer.
		int layerMask              = 1 + (1 << layerNum);
		
		// If we hit something, move the item down onto it
		if (Physics.Raycast(transform.position + Vector3.up * 1.0f, -Vector3.up, out hit, 5.0f, layerMask))
		{
			// Subtracting the 1-unit lift gives the drop to the ground. Translate works in local
			// space by default.
			float    fDiff = hit.distance - 1.0f;
			transform.Translate(new Vector3(0.0f, -fDiff, 0.0f));

			// Calculate rotation to match the ground normal as closely as possible
			Vector3 newRight = Vector3.Cross(hit.normal, -transform.right);
			// Up follows the ground normal, and forward lies along the surface.
			transform.LookAt(transform.position + newRight, hit.normal);
		}
	}
	
	public void SetDetailsVisible(bool bVisible)
	{
		m_bEditorDetailsVisible = bVisible;
	}
	
	static public bool UpdateEditorVisibility()
	{	
		return false;
	}
};
