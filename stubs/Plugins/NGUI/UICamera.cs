// Stand-in for NGUI's UICamera, the event system's state (NGUI replacement for running the game outside Unity); the host delivers OnPress/OnClick itself through SendMessage.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 lastPos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public Camera pressedCam;
		public GameObject last;
		public GameObject current;
		public GameObject pressed;
		public GameObject dragged;
		public float pressTime = 0f;
		public float clickTime = 0f;
		public bool touchBegan = true;
		public bool pressStarted = false;
		public bool dragStarted = false;

		public float deltaTime
		{
			get { return RealTime.time - pressTime; }
		}

		public bool isOverUI
		{
			get { return current != null && NGUITools.FindInParents<UIRoot>(current) != null; }
		}
	}

	public static List<UICamera> list = new List<UICamera>();

	public static UICamera current = null;
	public static Camera currentCamera = null;
	public static MouseOrTouch currentTouch = null;
	public static int currentTouchID = -100;
	public static Vector2 lastTouchPosition = Vector2.zero;
	public static RaycastHit lastHit;
	public static GameObject hoveredObject;
	public static GameObject fallThrough;
	public static bool isDragging = false;
	public static bool inputHasFocus = false;

	static GameObject mSelected;

	public bool useMouse = true;
	public bool useTouch = true;
	public bool useKeyboard = true;
	public bool useController = true;
	public LayerMask eventReceiverMask = -1;
	public float dragThreshold = 4f;

	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value)
			{
				return;
			}
			GameObject previous = mSelected;
			mSelected = value;
			if (previous != null)
			{
				previous.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			}
			if (mSelected != null)
			{
				mSelected.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public static UICamera eventHandler
	{
		get
		{
			for (int i = 0; i < list.Count; ++i)
			{
				UICamera cam = list[i];
				if (cam != null && cam.enabled && cam.gameObject.activeInHierarchy)
				{
					return cam;
				}
			}
			return null;
		}
	}

	public Camera cachedCamera
	{
		get { return GetComponent<Camera>(); }
	}

	public static bool IsHighlighted(GameObject go)
	{
		return go != null && hoveredObject == go;
	}

	public static UICamera FindCameraForLayer(int layer)
	{
		int layerMask = 1 << layer;
		for (int i = 0; i < list.Count; ++i)
		{
			UICamera cam = list[i];
			Camera uc = cam != null ? cam.cachedCamera : null;
			if (uc != null && (uc.cullingMask & layerMask) != 0)
			{
				return cam;
			}
		}
		return null;
	}

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (NGUITools.GetActive(go))
		{
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnEnable()
	{
		if (!list.Contains(this))
		{
			list.Add(this);
		}
	}

	void OnDisable()
	{
		list.Remove(this);
	}
}
