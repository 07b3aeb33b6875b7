// Stand-in for NGUI's NGUITools (NGUI replacement for running the game outside Unity).
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	static AudioListener mListener;
	static bool mLoaded = false;
	static float mGlobalVolume = 1f;

	public static float soundVolume
	{
		get
		{
			if (!mLoaded)
			{
				mLoaded = true;
				mGlobalVolume = PlayerPrefs.GetFloat("Sound", 1f);
			}
			return mGlobalVolume;
		}
		set
		{
			if (mGlobalVolume != value)
			{
				mLoaded = true;
				mGlobalVolume = value;
				PlayerPrefs.SetFloat("Sound", value);
			}
		}
	}

	public static Vector2 screenSize
	{
		get { return new Vector2(Screen.width, Screen.height); }
	}

	public static AudioSource PlaySound(AudioClip clip)
	{
		return PlaySound(clip, 1f, 1f);
	}

	public static AudioSource PlaySound(AudioClip clip, float volume)
	{
		return PlaySound(clip, volume, 1f);
	}

	public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
	{
		volume *= soundVolume;
		if (clip == null || volume <= 0.01f)
		{
			return null;
		}
		if (mListener == null || !GetActive(mListener))
		{
			mListener = Object.FindObjectOfType<AudioListener>();
			if (mListener == null)
			{
				Camera cam = Camera.main;
				if (cam == null)
				{
					cam = Object.FindObjectOfType<Camera>();
				}
				if (cam != null)
				{
					mListener = cam.gameObject.AddComponent<AudioListener>();
				}
			}
		}
		if (mListener == null || !mListener.enabled || !GetActive(mListener.gameObject))
		{
			return null;
		}
		AudioSource source = mListener.GetComponent<AudioSource>();
		if (source == null)
		{
			source = mListener.gameObject.AddComponent<AudioSource>();
		}
		source.pitch = pitch;
		source.PlayOneShot(clip, volume);
		return source;
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	public static bool GetActive(Behaviour mb)
	{
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}

	public static void SetActive(GameObject go, bool state)
	{
		SetActive(go, state, true);
	}

	public static void SetActive(GameObject go, bool state, bool compatibilityMode)
	{
		if (go == null)
		{
			return;
		}
		if (state)
		{
			Activate(go.transform, compatibilityMode);
			CallCreatePanel(go.transform);
		}
		else
		{
			go.SetActive(false);
		}
	}

	static void Activate(Transform t, bool compatibilityMode)
	{
		t.gameObject.SetActive(true);
		if (!compatibilityMode)
		{
			return;
		}
		int count = t.childCount;
		for (int i = 0; i < count; ++i)
		{
			if (t.GetChild(i).gameObject.activeSelf)
			{
				return;
			}
		}
		for (int i = 0; i < count; ++i)
		{
			Activate(t.GetChild(i), true);
		}
	}

	static void CallCreatePanel(Transform t)
	{
		UIWidget w = t.GetComponent<UIWidget>();
		if (w != null)
		{
			w.CreatePanel();
		}
		for (int i = 0, imax = t.childCount; i < imax; ++i)
		{
			CallCreatePanel(t.GetChild(i));
		}
	}

	public static void SetActiveChildren(GameObject go, bool state)
	{
		Transform t = go.transform;
		for (int i = 0, imax = t.childCount; i < imax; ++i)
		{
			SetActive(t.GetChild(i).gameObject, state);
		}
	}

	public static void SetActiveSelf(GameObject go, bool state)
	{
		go.SetActive(state);
	}

	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}

	public static int CalculateNextDepth(GameObject go)
	{
		int depth = -1;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>())
		{
			depth = Mathf.Max(depth, w.depth);
		}
		return depth + 1;
	}

	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = CalculateNextDepth(go);
		T widget = AddChild<T>(go);
		widget.width = 100;
		widget.height = 100;
		widget.depth = depth;
		widget.gameObject.layer = go.layer;
		return widget;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		return go != null ? FindInParents<T>(go.transform) : null;
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		for (Transform t = trans; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null)
			{
				return comp;
			}
		}
		return null;
	}

	public static Camera FindCameraForLayer(int layer)
	{
		int layerMask = 1 << layer;
		Camera cam = Camera.main;
		if (cam != null && (cam.cullingMask & layerMask) != 0)
		{
			return cam;
		}
		foreach (Camera c in Object.FindObjectsOfType<Camera>())
		{
			if (c.enabled && (c.cullingMask & layerMask) != 0)
			{
				return c;
			}
		}
		return null;
	}

	public static string GetHierarchy(GameObject obj)
	{
		if (obj == null)
		{
			return "";
		}
		string path = obj.name;
		for (Transform t = obj.transform.parent; t != null; t = t.parent)
		{
			path = t.name + "\\" + path;
		}
		return path;
	}

	public static GameObject GetRoot(GameObject go)
	{
		Transform t = go.transform;
		while (t.parent != null)
		{
			t = t.parent;
		}
		return t.gameObject;
	}

	public static void Destroy(Object obj)
	{
		if (obj == null)
		{
			return;
		}
		GameObject go = obj as GameObject;
		if (go != null)
		{
			go.transform.parent = null;
		}
		Object.Destroy(obj);
	}

	public static void DestroyImmediate(Object obj)
	{
		if (obj != null)
		{
			Object.DestroyImmediate(obj);
		}
	}

	public static void MarkParentAsChanged(GameObject go)
	{
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>())
		{
			w.ParentHasChanged();
		}
	}

	public static Color ApplyPMA(Color c)
	{
		if (c.a != 1f)
		{
			c.r *= c.a;
			c.g *= c.a;
			c.b *= c.a;
		}
		return c;
	}

	public static List<T> FindAll<T>(GameObject go) where T : Component
	{
		return new List<T>(go.GetComponentsInChildren<T>(true));
	}
}
