/*
 * Snaps positions to a horizontal grid with three rows around YShift and columns every XSpacing.
 * The instance most recently constructed is exposed through GetInstance.
 */
using UnityEngine;

public class ChallengeMapGrid : MonoBehaviour
{
	// !!! Assumes horiz orientatino !!!
	public bool ShowGrid = true;
	public int GridLength = 30;
	public float YSpacing = 100f;
	public float XSpacing = 300f;
	public float YShift = 10f;

	// Singleton behaviour
	private static ChallengeMapGrid s_Instance = null;

	private ChallengeMapGrid()
	{
		s_Instance = this;
	}
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public Vector3 FindClosestPoint(Vector3 vPos)
	{
		Vector3 vRet;
		vRet.y = YShift;
		// Anything within half a row of YShift stays on the middle row. With YShift 10 and
		// YSpacing 100, y = -50 snaps to -90, while y = 55 stays at 10.
		if (vPos.y < (YShift - (YSpacing * 0.5f)))
		{
			vRet.y = YShift - YSpacing;
		}
		if (vPos.y > (YShift + (YSpacing * 0.5f)))
		{
			vRet.y = YShift + YSpacing;
		}


		// x is rounded to the nearest column. With XSpacing 300, x = 460 gives 1.53, which rounds
		// to 2, which gives 600.
		float fX = Mathf.Round(vPos.x / XSpacing);
		vRet.x = fX * XSpacing;
		vRet.z = 0f;
		return vRet;
	}
	
	public static ChallengeMapGrid GetInstance()
	{
		return s_Instance;
	}

    public string[] m_NewFeaturePicNames;
    public Texture2D[] m_NewFeaturePicTexts;
}
