/*
 * At Awake, asks the event manager for a replacement prefab for SwitchablePrefabID. If one comes
 * back, it is instantiated under the same parent with the same local position, rotation and scale,
 * and this object is destroyed. With no manager or no replacement, the object stays.
 */
using UnityEngine;

public class SwitchablePrefab : MonoBehaviour 
{    
	public string SwitchablePrefabID;
	
	// Use this for initialization
	void Awake () 
	{
		FestiveEventManager eventMan = FestiveEventManager.GetInstance();
		if (eventMan != null)
		{
			GameObject alternativePrefab = eventMan.CheckForPrefabReplacement(SwitchablePrefabID);  
			if( alternativePrefab != null )
			{
				GameObject newObj = Instantiate( alternativePrefab ) as GameObject;
				if( newObj ) 
				{
					// Copy the transform from this
					newObj.transform.parent = this.gameObject.transform.parent;
					// The parent is set first, so the local values copied next are relative to the
					// same parent as the original's.
					newObj.transform.localPosition = this.gameObject.transform.localPosition;
					newObj.transform.localRotation = this.gameObject.transform.localRotation;
					newObj.transform.localScale = this.gameObject.transform.localScale;
				}
				// Destroy this
				Destroy(this.gameObject);
			}
		}
	}
}
