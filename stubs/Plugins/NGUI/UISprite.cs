// Stand-in for NGUI's UISprite (NGUI replacement for running the game outside Unity).
using UnityEngine;

public class UISprite : UIBasicSprite
{
	UIAtlas mAtlas;
	string mSpriteName = "";
	UISpriteData mSprite;
	bool mSpriteSet = false;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set
		{
			if (mAtlas != value)
			{
				RemoveFromPanel();
				mAtlas = value;
				mSpriteSet = false;
				mSprite = null;
				if (string.IsNullOrEmpty(mSpriteName) && mAtlas != null && mAtlas.spriteList.Count > 0)
				{
					SetAtlasSprite(mAtlas.spriteList[0]);
					mSpriteName = mSprite.name;
				}
				if (isActiveAndEnabled)
				{
					CreatePanel();
				}
				MarkAsChanged();
			}
		}
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			if (string.IsNullOrEmpty(value))
			{
				if (string.IsNullOrEmpty(mSpriteName))
				{
					return;
				}
				mSpriteName = "";
				mSprite = null;
				mSpriteSet = false;
				MarkAsChanged();
			}
			else if (mSpriteName != value)
			{
				mSpriteName = value;
				mSprite = null;
				mSpriteSet = false;
				MarkAsChanged();
			}
		}
	}

	public override Material material
	{
		get { return mAtlas != null ? mAtlas.spriteMaterial : null; }
		// A new material is ignored here; in NGUI, UISprite has no setter and the base throws.
		set { }
	}

	public override Texture mainTexture
	{
		get
		{
			Material mat = material;
			return mat != null ? mat.mainTexture : null;
		}
		set { }
	}

	public override Vector4 border
	{
		get
		{
			UISpriteData sp = GetAtlasSprite();
			if (sp == null)
			{
				return Vector4.zero;
			}
			return new Vector4(sp.borderLeft, sp.borderBottom, sp.borderRight, sp.borderTop);
		}
		set { }
	}

	public override float pixelSize
	{
		get { return mAtlas != null ? mAtlas.pixelSize : 1f; }
	}

	public UISpriteData GetAtlasSprite()
	{
		if (!mSpriteSet)
		{
			mSprite = null;
		}
		if (mSprite == null && mAtlas != null)
		{
			if (!string.IsNullOrEmpty(mSpriteName))
			{
				UISpriteData sp = mAtlas.GetSprite(mSpriteName);
				if (sp == null)
				{
					return null;
				}
				SetAtlasSprite(sp);
			}
			if (mSprite == null && mAtlas.spriteList.Count > 0)
			{
				UISpriteData sp = mAtlas.spriteList[0];
				if (sp == null)
				{
					return null;
				}
				SetAtlasSprite(sp);
				mSpriteName = sp.name;
			}
		}
		return mSprite;
	}

	protected void SetAtlasSprite(UISpriteData sp)
	{
		mChanged = true;
		mSpriteSet = true;
		if (sp != null)
		{
			mSprite = sp;
			mSpriteName = mSprite.name;
		}
		else
		{
			mSpriteName = (mSprite != null) ? mSprite.name : "";
			mSprite = sp;
		}
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Type t = type;
		if (t == Type.Simple || t == Type.Filled)
		{
			UISpriteData sp = GetAtlasSprite();
			if (sp == null)
			{
				return;
			}
			float ps = pixelSize;
			int x = Mathf.RoundToInt(ps * (sp.width + sp.paddingLeft + sp.paddingRight));
			int y = Mathf.RoundToInt(ps * (sp.height + sp.paddingTop + sp.paddingBottom));
			if ((x & 1) == 1)
			{
				++x;
			}
			if ((y & 1) == 1)
			{
				++y;
			}
			width = x;
			height = y;
		}
	}
}
