using UnityEngine;

public class sky_static : MonoBehaviour {
	
	/// <summary>
	/// Static, so one value is shared by every instance.
	/// </summary>
	public static string log;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
