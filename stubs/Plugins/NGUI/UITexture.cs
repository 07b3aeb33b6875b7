// Stand-in for NGUI's UITexture (NGUI replacement for running the game outside Unity).
using UnityEngine;

public class UITexture : UIBasicSprite
{
	Rect mRect = new Rect(0f, 0f, 1f, 1f);
	Texture mTexture;
	Shader mShader;
	Vector4 mBorder = Vector4.zero;

	public override Texture mainTexture
	{
		get
		{
			if (mTexture != null)
			{
				return mTexture;
			}
			Material mat = material;
			return mat != null ? mat.mainTexture : null;
		}
		set
		{
			if (mTexture != value)
			{
				RemoveFromPanel();
				mTexture = value;
				if (isActiveAndEnabled)
				{
					CreatePanel();
				}
				MarkAsChanged();
			}
		}
	}

	public override Material material
	{
		get { return mMat; }
		set
		{
			if (mMat != value)
			{
				RemoveFromPanel();
				mMat = value;
				if (isActiveAndEnabled)
				{
					CreatePanel();
				}
				MarkAsChanged();
			}
		}
	}

	public override Shader shader
	{
		get
		{
			if (mShader != null)
			{
				return mShader;
			}
			return mMat != null ? mMat.shader : null;
		}
		set
		{
			if (mShader != value)
			{
				mShader = value;
				MarkAsChanged();
			}
		}
	}

	public override Vector4 border
	{
		get { return mBorder; }
		set
		{
			if (mBorder != value)
			{
				mBorder = value;
				MarkAsChanged();
			}
		}
	}

	public Rect uvRect
	{
		get { return mRect; }
		set
		{
			if (mRect != value)
			{
				mRect = value;
				MarkAsChanged();
			}
		}
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Texture tex = mainTexture;
		if (tex == null)
		{
			return;
		}
		Type t = type;
		if (t == Type.Simple || t == Type.Filled)
		{
			int w = Mathf.RoundToInt(tex.width * uvRect.width);
			int h = Mathf.RoundToInt(tex.height * uvRect.height);
			if ((w & 1) == 1)
			{
				++w;
			}
			if ((h & 1) == 1)
			{
				++h;
			}
			width = w;
			height = h;
		}
	}
}
