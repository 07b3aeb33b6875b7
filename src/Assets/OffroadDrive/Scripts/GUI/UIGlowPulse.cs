/*
 * Sets a widget's alpha each frame to a sine pulse between 0 and 1, scaled by an optional parent's
 * alpha; NagPulse keeps it dark during the off span.
 */
using UnityEngine;

public class UIGlowPulse : MonoBehaviour 
{
	public float	Rate = 1.0f;
	public UIWidget	ParentWidget;

	public bool		NagPulse;
	public float	NagPulseOn = 2;
	public float	NagPulseOff = 5;

	public float 	Phase;	// between [0, 1]

    private UIWidget    m_Widget;

    void Start () 
	{
		m_Widget = GetComponent<UIWidget>();
	}
	
	void Update () 
	{
		float fSec = 0.0f;
		if( NagPulse )
		{
			fSec = Time.realtimeSinceStartup * Rate + Phase;
			fSec = fSec % (NagPulseOn + NagPulseOff);
			// Example with Rate 1, on 2, off 5: each 7-second cycle gives alpha 0 for its first 5
			// seconds.
			if (fSec < NagPulseOff)
			{
				fSec = 0.0f;
			}
		}
		else
		{
			fSec = Time.realtimeSinceStartup * Rate + Phase;
			fSec = fSec % 1.0f;
		}

		float val = fSec*(2.0f*Mathf.PI) - Mathf.PI/2.0f;	// make it a full sine wave and shift
		float fNewAlpha = (Mathf.Sin( val ) + 1.0f) / 2.0f;	// returns value between [0, 2] and divide by 2 to get [0, 1]

		if(ParentWidget != null)
			m_Widget.alpha = fNewAlpha * ParentWidget.alpha;
		else
			m_Widget.alpha = fNewAlpha;
	}
}
