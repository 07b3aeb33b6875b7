/*
 * Spins the object about its local Z axis at m_Speed degrees per second.
 */
using UnityEngine;

public class RotateAroundZ : MonoBehaviour
{
	public float m_Speed = 5f;
	
	void Update()
	{
		transform.Rotate( 0, 0, Time.deltaTime*m_Speed );
	}
}
