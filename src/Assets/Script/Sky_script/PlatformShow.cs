using UnityEngine;

public class PlatformShow : MonoBehaviour {

    // Use this for initialization
    void Start () {
        // Hides its own object as soon as it starts.
        gameObject.SetActive(false);
	}

	// Update is called once per frame
	void Update () {
	
	}
}
