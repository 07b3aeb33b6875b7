/*
 * Spins the object about its local Y axis at m_Speed degrees per second.
 */
using UnityEngine;

public class RotateAroundY : MonoBehaviour
{
	public float m_Speed = 5f;
	
	void Update()
	{
		transform.Rotate( 0, Time.deltaTime*m_Speed, 0 );
	}
}
