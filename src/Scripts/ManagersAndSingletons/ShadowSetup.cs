using UnityEngine;

//////////////////////////////////////////////////////////////////////////////////
// Disables shadow flags on certain gameobjects.
//////////////////////////////////////////////////////////////////////////////////
public class ShadowSetup : MonoBehaviour 
{
	//! optional shadow recievers that will not be disabled in this behavior.
	public GameObject[] ShadowRecievers;

	// Use this for initialization
	void Start () {
		// Turn off all shadows
		Renderer[] renderers = FindObjectsOfType(typeof(Renderer)) as Renderer[];
		// Every renderer in the scene loses both cast and receive shadows unless it is tagged
		// DontDisableShadows.
		foreach(Renderer renderer in renderers)
		{
			// skip objects that we just want to disable the material shadows
			if(renderer.gameObject.tag != "DontDisableShadows")
			{
				renderer.castShadows = false;
				renderer.receiveShadows = false;
			}
		}
		
		// This runs after the blanket disable, so listed objects get receiving back but still cast
		// no shadows.
		if(ShadowRecievers!=null)
		{
			// only turn on shadow recievers on assigned objects
			foreach(GameObject go in ShadowRecievers)
			{
				if(go != null)
				{
					Renderer renderer = (Renderer)go.GetComponent<Renderer>(); 
					if(renderer != null)
					{
						renderer.receiveShadows = true;
					}
				}
			}
		}
	}
}
