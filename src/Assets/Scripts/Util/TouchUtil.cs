using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  Polls the touches once a frame; with no touch screen the left mouse button acts as a single finger
/// </summary>
public class TouchUtil
{
	public struct Touch
	{
		public int iFingerID;
		public Vector3 vScreenPos;
		public Vector3 vInitialScreenPos;
		public bool bPressed;		// went down this frame
		public bool bReleased;		// came up this frame
	}

	private const int c_iMouseFingerID = 0;

	private static List<Touch> s_Touches = new List<Touch>();
	private static Dictionary<int, Vector3> s_InitialPositions = new Dictionary<int, Vector3>();

	public static void Update()
	{
		s_Touches.Clear();

		if (Input.touchCount > 0)
		{
			UpdateTouches();
		}
		else
		{
			UpdateMouse();
		}
	}

	private static void UpdateTouches()
	{
		UnityEngine.Touch[] touches = Input.touches;
		List<int> presentFingers = new List<int>();

		foreach (UnityEngine.Touch unityTouch in touches)
		{
			Touch touch = new Touch();
			touch.iFingerID = unityTouch.fingerId;
			touch.vScreenPos = new Vector3(unityTouch.position.x, unityTouch.position.y, 0.0f);
			touch.bPressed = unityTouch.phase == TouchPhase.Began;
			touch.bReleased = unityTouch.phase == TouchPhase.Ended || unityTouch.phase == TouchPhase.Canceled;

			if (touch.bPressed || !s_InitialPositions.ContainsKey(touch.iFingerID))
			{
				s_InitialPositions[touch.iFingerID] = touch.vScreenPos;
			}
			touch.vInitialScreenPos = s_InitialPositions[touch.iFingerID];

			presentFingers.Add(touch.iFingerID);

			s_Touches.Add(touch);
		}

		ForgetFingersExcept(presentFingers);
	}

	private static void UpdateMouse()
	{
		bool bDown = Input.GetMouseButtonDown(0);
		bool bHeld = Input.GetMouseButton(0);
		bool bUp = Input.GetMouseButtonUp(0);

		List<int> presentFingers = new List<int>();

		if (bDown || bHeld || bUp)
		{
			Touch touch = new Touch();
			touch.iFingerID = c_iMouseFingerID;
			touch.vScreenPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0.0f);
			touch.bPressed = bDown;
			touch.bReleased = bUp && !bHeld;

			if (touch.bPressed || !s_InitialPositions.ContainsKey(touch.iFingerID))
			{
				s_InitialPositions[touch.iFingerID] = touch.vScreenPos;
			}
			touch.vInitialScreenPos = s_InitialPositions[touch.iFingerID];

			presentFingers.Add(touch.iFingerID);

			s_Touches.Add(touch);
		}

		ForgetFingersExcept(presentFingers);
	}

	private static void ForgetFingersExcept(List<int> presentFingers)
	{
		List<int> stale = new List<int>();
		foreach (int iFingerID in s_InitialPositions.Keys)
		{
			if (!presentFingers.Contains(iFingerID))
			{
				stale.Add(iFingerID);
			}
		}

		foreach (int iFingerID in stale)
		{
			s_InitialPositions.Remove(iFingerID);
		}
	}

	public static int GetNumTouches()
	{
		return s_Touches.Count;
	}

	// Out of range gives an empty touch
	public static Touch GetTouch(int iIndex)
	{
		if (iIndex < 0 || iIndex >= s_Touches.Count)
		{
			return new Touch();
		}

		return s_Touches[iIndex];
	}
}
