// Stand-in for NGUI's UIAtlas (NGUI replacement for running the game outside Unity).
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	Material mMaterial;
	List<UISpriteData> mSprites = new List<UISpriteData>();
	float mPixelSize = 1f;
	UIAtlas mReplacement;

	public Material spriteMaterial
	{
		get { return mReplacement != null ? mReplacement.spriteMaterial : mMaterial; }
		set
		{
			if (mReplacement != null)
			{
				mReplacement.spriteMaterial = value;
			}
			else
			{
				mMaterial = value;
			}
		}
	}

	public bool premultipliedAlpha
	{
		get
		{
			if (mReplacement != null)
			{
				return mReplacement.premultipliedAlpha;
			}
			Material mat = spriteMaterial;
			return mat != null && mat.shader != null && mat.shader.name != null && mat.shader.name.Contains("Premultiplied");
		}
	}

	public List<UISpriteData> spriteList
	{
		get { return mReplacement != null ? mReplacement.spriteList : mSprites; }
		set
		{
			if (mReplacement != null)
			{
				mReplacement.spriteList = value;
			}
			else
			{
				mSprites = value ?? new List<UISpriteData>();
			}
		}
	}

	public float pixelSize
	{
		get { return mReplacement != null ? mReplacement.pixelSize : mPixelSize; }
		set
		{
			if (mReplacement != null)
			{
				mReplacement.pixelSize = value;
			}
			else
			{
				mPixelSize = Mathf.Clamp(value, 0.25f, 4f);
			}
		}
	}

	public UISpriteData GetSprite(string name)
	{
		if (mReplacement != null)
		{
			return mReplacement.GetSprite(name);
		}
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		for (int i = 0; i < mSprites.Count; ++i)
		{
			UISpriteData s = mSprites[i];
			if (s != null && s.name == name)
			{
				return s;
			}
		}
		return null;
	}
}
