/*
 * Activates a target object and its children through SceneUtil, and falls back to its own
 * GameObject when no target is set.
 */
using UnityEngine;

[AddComponentMenu("Example Studio/General/Enabler")]
public class EnableObject : MonoBehaviour {

	public GameObject objectToEnable;

	public void Enable()
	{
		if (objectToEnable == null)
		{
			objectToEnable = gameObject;
		}
		SceneUtil.RecursiveSetActive(objectToEnable, true);
	}

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
