using UnityEngine;

public class StaticBatch : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	  // Combine treats this object as the root and batches its static children.
	  if (Globals.IsUnityPro())
	      StaticBatchingUtility.Combine(gameObject);
	}
}
