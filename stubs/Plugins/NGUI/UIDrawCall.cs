// Stand-in for NGUI's UIDrawCall (NGUI replacement for running the game outside Unity); it keeps the draw call's materials and draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class UIDrawCall
{
	public enum Clipping
	{
		None = 0,
		AlphaClip = 2,
		SoftClip = 3,
		ConstrainButDontClip = 4,
	}

	static List<UIDrawCall> mActiveList = new List<UIDrawCall>();

	public UIPanel panel;

	Material mMaterial;
	Material mDynamicMat;
	Texture mTexture;
	Shader mShader;
	bool mActive;

	public bool isActive
	{
		get { return mActive; }
	}

	public Material baseMaterial
	{
		get { return mMaterial; }
		set { mMaterial = value; }
	}

	public Material dynamicMaterial
	{
		get
		{
			if (mDynamicMat == null && mMaterial != null)
			{
				mDynamicMat = new Material(mMaterial);
				mDynamicMat.name = "[NGUI] " + mMaterial.name;
			}
			return mDynamicMat;
		}
	}

	public static UIDrawCall Create(UIPanel panel, Material mat, Texture tex, Shader shader)
	{
		// Reuses a matching active call; NGUI's Create always gives a new or pooled one.
		for (int i = 0; i < mActiveList.Count; ++i)
		{
			UIDrawCall existing = mActiveList[i];
			if (existing.panel == panel && existing.mMaterial == mat && existing.mTexture == tex && existing.mShader == shader)
			{
				return existing;
			}
		}
		UIDrawCall dc = new UIDrawCall();
		dc.panel = panel;
		dc.mMaterial = mat;
		dc.mTexture = tex;
		dc.mShader = shader;
		dc.mActive = true;
		mActiveList.Add(dc);
		return dc;
	}

	public static void FlushAll()
	{
		for (int i = 0; i < mActiveList.Count; ++i)
		{
			mActiveList[i].mActive = false;
		}
		mActiveList.Clear();
	}
}
