using UnityEngine;

/// <summary>
/// Runs in the editor as well as in play mode, so the shader global is also set while editing
/// scenes.
/// </summary>
[ExecuteInEditMode]
public class FakeSpecularUpdater : MonoBehaviour 
{
	public Vector3 vLightDir = new Vector3(0,0,1);


	// Use this for initialization
	void Start () 
	{
	
	}

	// Update is called once per frame
	void Update () 
	{
		Camera mainCam = Camera.main;
		if(mainCam != null)
		{

			Vector4 vSpecPos = new Vector3();
			vSpecPos.x = 0.25f;
			vSpecPos.y = 0;
			vSpecPos.z = 0.5f;
			vSpecPos.w = 1;
			// Pushed every frame, but only while a camera is tagged as main. The value never
			// changes.
			Shader.SetGlobalVector("_FakeSpecularOffset", vSpecPos);
		}

	}
}
