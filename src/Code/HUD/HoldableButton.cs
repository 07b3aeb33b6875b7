using UnityEngine;

public class HoldableButton : MonoBehaviour {
	
	// Holds whether or not the button is being held or not
	public bool Held;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// NGUI sends true on press and false on release, so Held follows the current state.
	/// </summary>
	public void OnPress(bool bPressed)
	{
		Held = bPressed;
	}
}
