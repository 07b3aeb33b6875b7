/*
 * Gathers each frame's touches into a static list that callers read by index. Update must run once
 * a frame before GetNumTouches or GetTouch, because it clears and rebuilds that list. Real touches
 * take precedence; only when there are none does the left mouse button stand in as finger 0. A
 * dictionary keyed by finger ID lasts across frames, keeps where each finger started, and drops
 * any finger that is absent this frame.
 */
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
			AddTouch(unityTouch.fingerId, unityTouch.position, unityTouch.phase == TouchPhase.Began, unityTouch.phase == TouchPhase.Ended || unityTouch.phase == TouchPhase.Canceled, presentFingers);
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
			// Released only counts once the button is no longer held, so a frame that reports both
			// up and held stays a held touch.
			AddTouch(c_iMouseFingerID, Input.mousePosition, bDown, bUp && !bHeld, presentFingers);
		}

		ForgetFingersExcept(presentFingers);
	}

	// A touch at a screen position, which keeps where its finger first came down
	private static void AddTouch(int iFingerID, Vector2 vScreenPos, bool bPressed, bool bReleased, List<int> presentFingers)
	{
		Touch touch = new Touch();
		touch.iFingerID = iFingerID;
		touch.vScreenPos = vScreenPos;
		touch.bPressed = bPressed;
		touch.bReleased = bReleased;

		// A press resets the start point even if the finger ID was never forgotten; a finger first
		// seen mid-gesture takes its current position as its start.
		if (bPressed || !s_InitialPositions.ContainsKey(iFingerID))
		{
			s_InitialPositions[iFingerID] = touch.vScreenPos;
		}
		touch.vInitialScreenPos = s_InitialPositions[iFingerID];

		presentFingers.Add(iFingerID);

		s_Touches.Add(touch);
	}

	private static void ForgetFingersExcept(List<int> presentFingers)
	{
		List<int> stale = new List<int>();
		// Stale IDs are collected first, because removing keys while enumerating the dictionary
		// would throw.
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
