/*
 * Moves this object down a quarter-cosine arc as the map camera moves sideways away from its
 * starting local position: the object sits at the top when level with the camera and is ArcHeight
 * lower once the gap reaches ArcWidth.
 */
using UnityEngine;

public class MoonOnAStick : MonoBehaviour
{
	public float 		ArcWidth = 640.0f;
	public float 		ArcHeight = 640.0f;
	public float		ArcOffset = 0.0f;
	
	protected Vector3 	m_vTopPos;
	protected GameObject 	m_CamObj;
	
	private void Start()
	{
		m_vTopPos = transform.localPosition;
		
		GameObject mapScene 	= GameObject.Find( "[MapScene]" );
		m_CamObj = SceneUtil.FindChildGameObject( mapScene, "MapCameraTransform" );
	}
	
	private void Update()
	{
		Vector3 camPos = transform.parent.InverseTransformPoint( m_CamObj.transform.position );
		float x = ((camPos.x+ArcOffset) - m_vTopPos.x) / ArcWidth;
		x = Mathf.Clamp(Mathf.Abs(x), 0.0f, 1.0f);
		
		// With ArcWidth 640 and the camera 320 units off, x is 0.5 and the cosine is about 0.707,
		// so the object drops about 0.293 × ArcHeight.
		float fFactor = Mathf.Cos( x * Mathf.PI * 0.5f );
		float y = m_vTopPos.y + (1.0f-fFactor) * -ArcHeight;
		
		Vector3 tp = m_vTopPos;
		tp.y = y;
		transform.localPosition = tp;
	}
}
