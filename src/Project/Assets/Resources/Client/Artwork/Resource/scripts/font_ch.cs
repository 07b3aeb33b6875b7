using UnityEngine;

public class font_ch : MonoBehaviour {
	public UIFont CHfont;
	public Font  DchfontC;
	
	public Font DchfontZ;
	
	// Use this for initialization
	void Awake () {
		
		// Keeps this object and its font references alive across scene loads.
		DontDestroyOnLoad(this);
		
	}
	
	void Start () {
        sky_static.log = name;
	}
	
	// Update is called once per frame
	void Update () {
	}
    void OnGUI()
    {
    }
}
