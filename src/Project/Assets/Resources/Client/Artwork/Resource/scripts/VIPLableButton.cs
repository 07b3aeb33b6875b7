using UnityEngine;

public class VIPLableButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		 // The label is rewritten every frame so it follows level changes; level 0 shows plain
		 // VIP.
		 if (GameData.GetInstance().VipLevel() != 0) {
			   this.gameObject.GetComponent<UILabel>().text = "VIP" + GameData.GetInstance().VipLevel().ToString();
		 }else{
			   this.gameObject.GetComponent<UILabel>().text = "VIP";
		 }

	}
}
