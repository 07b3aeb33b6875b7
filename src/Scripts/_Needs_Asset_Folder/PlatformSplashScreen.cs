 /*
  * At Start, loads the texture named by m_AndroidTexture from Resources and shows it on this
  * object's UITexture.
  */
 using UnityEngine;
 
 public class PlatformSplashScreen : MonoBehaviour {
 	private Texture m_splashTexture;
 
 	[SerializeField] 
 	private string m_iOSTexture="Bravadex_Splash_Screen_02";
 	[SerializeField] 
 	private string m_AndroidTexture="Bravadex_Splash_Screen_02";
 	
 	// Use this for initialization
 	void Start () 
 	{
 		m_splashTexture = Resources.Load (m_AndroidTexture) as Texture;
 			
 		GetComponent<UITexture> ().mainTexture = m_splashTexture;
 
 
 	}
 
 	
 }
