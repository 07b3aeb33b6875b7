/*
 * Switches its own GameObject off as soon as it wakes.
 */
using UnityEngine;

public class DeactivateOnLoad : MonoBehaviour
{
	
	void Awake () 
	{
		gameObject.SetActive( false );
	}
}
