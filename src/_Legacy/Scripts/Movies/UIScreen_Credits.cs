using UnityEngine;

public class UIScreen_Credits : UIScreen
{
	public override void Init()
	{
	}

	
	public override void Process(float fTimeStep)
	{
	}

	// Creits code is not very OO based.
	// CreditsCamera handles starting the intro music, moving the camera, stopping the music, etc.
	// Have to poke directly into the object from the UI Screen because main UI screen
	// is not on.	
	public override void Enter()
	{
		// Turn on the Credit Camera
		GameObject oCreditsGroup = GameObject.Find("[Credits]");
		// The credits camera is found under the [Credits] group on every call. Both Enter and
		// ButtonPressed need that group and its Camera child to exist.
		GameObject oCreditCamera = SceneUtil.FindChildGameObject(oCreditsGroup, "Camera", true);
		oCreditCamera.SetActive(true);
		
		// Get the CreditsCameraScrip and call CreditsStart.  
		CreditsCamera pCreditsCam = oCreditCamera.GetComponent<CreditsCamera>();
		pCreditsCam.CreditsStart();
	}
	
	
	public override void ButtonPressed(string strButton)
	{
		// The hardware back button ends the credits the same way as the ExitEarly button.
		if (strButton == "ExitEarly" || strButton == "HWBack")
		{
			//Get the CreditsCameraScript
			GameObject oCreditsGroup = GameObject.Find("[Credits]");
			GameObject oCreditCamera = SceneUtil.FindChildGameObject(oCreditsGroup, "Camera", true);
			CreditsCamera pCreditsCam = oCreditCamera.GetComponent<CreditsCamera>();
			pCreditsCam.EarlyExit();
		}
	}
}
