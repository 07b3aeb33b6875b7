using UnityEngine;

// Busy indicator shown while waiting on data: Show and Hide may be called every frame

public class ProgressIndicator : MonoBehaviour
{
	public void Show()
	{
		// Checking activeSelf first means that calling this every frame toggles the object only
		// when its state actually changes.
		if( gameObject.activeSelf == false )
		{
			NGUITools.SetActive( gameObject, true );
		}
	}

	public void Hide()
	{
		if( gameObject.activeSelf == true )
		{
			NGUITools.SetActive( gameObject, false );
		}
	}
}
