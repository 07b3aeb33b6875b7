using UnityEngine;

public class TimeDelayedActivate : MonoBehaviour 
{
	public 	GameObject	ObjectToActivate;	// Object (and children) to activate
	public	bool		DetachFromParent;	// If true, it will be detached from its parent prior to activation
	public	float		TimeDelay;			// Time before activation
	
	// Update is called once per frame
	void Update () 
	{
		// Fires on the first frame TimeDelay drops below zero; a delay of 0 fires on the first
		// Update.
		TimeDelay -= Time.deltaTime;
		if( TimeDelay < 0.0f )
		{
			if( DetachFromParent )
			{
				ObjectToActivate.transform.parent = null;
				// This discards any scale carried over from the old parent.
				ObjectToActivate.transform.localScale = Vector3.one;
			}
			ObjectToActivate.SetActive(true);
			enabled = false;
		}
	}
}
