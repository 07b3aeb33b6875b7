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

	public static AudioSource PlaySound(AudioClip clip)
	{
		return PlaySound(clip, 1f, 1f);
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
		// This stub tries Camera.main first, then any enabled camera; NGUI first looks through the
		// cameras in UICamera.list before falling back to these.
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
}
