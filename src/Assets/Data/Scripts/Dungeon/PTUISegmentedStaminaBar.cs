/*
 * Draws a horizontal row of equal nine-sliced segments from one NGUI atlas, and colors each
 * segment as lit, available or unlit from the fill and highlight counts. Setting the atlas, a
 * sprite name, a tint or a count only records the value and marks the widget changed. Update then
 * drops the cached sprite data. OnFill looks each sprite up again by name, converts its pixel
 * rects to texture coordinates and calls Fill. Fill builds one set of slice positions that every
 * segment shares, then emits nine quads per segment, shifting each segment right by a fixed
 * stride.
 */
using UnityEngine;


/// <summary>
/// Widget that draws a row of sliced segments, each shown as lit, highlighted (available) or unlit.
/// It's used for showing stamina split into discrete units.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/PT SegmentedStaminaBar")]
public class PTUISegmentedStaminaBar : UIWidget
{
	/// <summary>
	/// Atlas that holds all three sprites; material comes from its sprite material, and a null
	/// atlas gives a null material.
	/// </summary>
	[HideInInspector][SerializeField] private UIAtlas mAtlas;
    [HideInInspector][SerializeField] private string mUnlitSpriteName;
    [SerializeField] [HideInInspector] private string mAvailableSpriteName;
    [HideInInspector][SerializeField] private string mLitSpriteName;
    
    /// <summary>
    /// Number of filled segments, counted back from the last filled one, that use the available
    /// sprite instead of the lit one.
    /// </summary>
    [HideInInspector][SerializeField] [Range(0, kMaxSegments)] private int mHighlightedAmount;
	/// <summary>
	/// Count of filled segments from the left; the setter clamps it to the segment count in force
	/// when it is set.
	/// </summary>
	[SerializeField][Range(0, kMaxSegments)] [HideInInspector]private int mFillAmount;
	/// <summary>
	/// Extra gap in pixels between segments, where a negative value makes them overlap. Fill
	/// subtracts the total gap from the width before dividing the rest among the segments.
	/// </summary>
	[HideInInspector][SerializeField] private float mSpacingAdjust;
   

	/// <summary>
	/// Sprite data resolved from the names. Update clears these so that OnFill looks them up again.
	/// </summary>
	protected UISpriteData mUnlitSprite;
    protected UISpriteData mAvailableSprite;
    protected UISpriteData mLitSprite;

	/// <summary>
	/// False means the matching cached sprite is discarded on the next lookup through its Get
	/// method.
	/// </summary>
	private bool mUnlitSpriteSet;
	private bool mAvailableSpriteSet;
	private bool mLitSpriteSet;

	[HideInInspector][SerializeField] private Color mUnlitTint = Color.white;
    [SerializeField] [HideInInspector] private Color mAvailableTint = Color.white;
    [SerializeField] [HideInInspector] private Color mLitTint = Color.white;

    /// <summary>
    /// Segment count; its setter clamps it to 0..kMaxSegments, the same limit the Range attributes
    /// use.
    /// </summary>
    [Range(0, kMaxSegments)] [HideInInspector] [SerializeField] private int mNumSegments = 8;

    private const int kMaxSegments = 50;

	public enum FillDirection{
		Horizontal,
		Vertical,
		Radial90,
		Radial180,
		Radial360
	}

	public enum Type{
		Simple,
		Sliced,
		Tiled,
		Filled
	}


    // Temporary variable to avoid garbage collection
    static Vector2[] mTemp1 = new Vector2[4];
    /// <summary>
    /// These arrays are shared by every instance, so their contents only hold meaning within a
    /// single Fill call. mTemp1 holds slice positions and mTemp2 holds slice texture coordinates.
    /// </summary>
    static Vector2[] mTemp2 = new Vector2[4];

    /// <summary>
    /// The outer rect spans the whole sprite and the inner rect the part inside its borders; OnFill
    /// recomputes both in texture coordinates for each of the three sprites.
    /// </summary>
    protected Rect mInnerUVLit = new Rect();
	protected Rect mOuterUVLit = new Rect();

    protected Rect mInnerUVUnlit = new Rect();
    protected Rect mOuterUVUnlit = new Rect();

    protected Rect mInnerUVAvailable = new Rect();
    protected Rect mOuterUVAvailable = new Rect();

    /// <summary>
    /// Retrieve the material used by the atlas.
    /// </summary>

    public override Material material { get { return mAtlas != null ? mAtlas.spriteMaterial : null; } }

    /// <summary>
    /// Atlas used by this widget.
    /// </summary>

    public UIAtlas atlas
    {
        get
        {
            return mAtlas;
        }
        set
        {
            // Assigning the same atlas does nothing; otherwise the widget leaves its panel and
            // drops every cached sprite.
            if (mAtlas != value)
            {
                RemoveFromPanel();

                mAtlas = value;
                mLitSpriteSet = false;
                mUnlitSpriteSet = false;
                mAvailableSpriteSet = false;
                mUnlitSprite = null;
                mLitSprite = null;
                mAvailableSprite = null;

                // Automatically choose the first sprite
                if (string.IsNullOrEmpty(mLitSpriteName))
                {
                    // An empty name falls back to the atlas's first sprite; an atlas with no
                    // sprites leaves the name empty.
                    if (mAtlas != null && mAtlas.spriteList.Count > 0)
                    {
                        SetLitAtlasSprite(mAtlas.spriteList[0]);
                        mLitSpriteName = mLitSprite.name;
                    }
                }

                if (string.IsNullOrEmpty(mUnlitSpriteName))
                {
                    if (mAtlas != null && mAtlas.spriteList.Count > 0)
                    {
                        SetUnlitAtlasSprite(mAtlas.spriteList[0]);
                        mUnlitSpriteName = mUnlitSprite.name;
                    }
                }

                if (string.IsNullOrEmpty(mAvailableSpriteName))
                {
                    if (mAtlas != null && mAtlas.spriteList.Count > 0)
                    {
                        SetFocusAtlasSprite(mAtlas.spriteList[0]);
                        mAvailableSpriteName = mAvailableSprite.name;
                    }
                }

                // Re-texture the widget with the new sprite
                if (!string.IsNullOrEmpty(mLitSpriteName))
                {
                    // Clearing the name before assigning it through litSpriteName makes the setter
                    // see a new value, so it marks the widget changed and drops the cached sprite.
                    string sprite = mLitSpriteName;
                    mLitSpriteName = "";
                    litSpriteName = sprite;
                    MarkAsChanged();
                }

                // The material comes from the atlas, so all panels rebuild their draw calls.
                UIPanel.RebuildAllDrawCalls(false);
            }
        }
    }





    /// <summary>
    /// Sprite within the atlas used to draw this widget.
    /// </summary>
    public string litSpriteName
    {
        get
        {
            return mLitSpriteName;
        }
        set
        {
            // An empty value clears the name only if one was set, and the same name does nothing.
            // A new name drops the cached sprite, so the next lookup resolves it from the atlas.
            if (string.IsNullOrEmpty(value))
            {
                if (string.IsNullOrEmpty(mLitSpriteName)) 
                {
                    return;
                }
                mLitSpriteName = "";
                mLitSprite = null;
                mChanged = true;
                mLitSpriteSet = false;
            }
            else if (mLitSpriteName != value)
            {
                mLitSpriteName = value;
                mLitSprite = null;
                mChanged = true;
                mLitSpriteSet = false;
            }
        }
    }

    /// <summary>
    /// Sprite within the atlas used to draw this widget.
    /// </summary>
    public string unlitSpriteName
    {
        get
        {
            return mUnlitSpriteName;
        }
        set
        {
            // Same rules as litSpriteName, applied to the sprite for unfilled segments.
            if (string.IsNullOrEmpty(value))
            {
                if (string.IsNullOrEmpty(mUnlitSpriteName))
                {
                    return;
                }
                mUnlitSpriteName = "";
                mUnlitSprite = null;
                mChanged = true;
                mUnlitSpriteSet = false;
            }
            else if (mUnlitSpriteName != value)
            {
                mUnlitSpriteName = value;
                mUnlitSprite = null;
                mChanged = true;
                mUnlitSpriteSet = false;
            }
        }
    }




    /// <summary>
    /// Sprite within the atlas used to draw this widget.
    /// </summary>
    public string focusSpriteName
    {
        get
        {
            return mAvailableSpriteName;
        }
        set
        {
            // Same rules as litSpriteName, applied to the sprite for highlighted filled segments.
            if (string.IsNullOrEmpty(value))
            {
                if (string.IsNullOrEmpty(mAvailableSpriteName))
                {
                    return;
                }
                mAvailableSpriteName = "";
                mAvailableSprite = null;
                mChanged = true;
                mAvailableSpriteSet = false;
            }
            else if (mAvailableSpriteName != value)
            {
                mAvailableSpriteName = value;
                mAvailableSprite = null;
                mChanged = true;
                mAvailableSpriteSet = false;
            }
        }
    }





	/// <summary>
	/// True only when all three sprite lookups return sprite data.
	/// </summary>
	public bool isValid { get { return GetLitAtlasSprite() != null && GetUnlitAtlasSprite() != null && GetFocusAtlasSprite() != null; } }

    /// <summary>
    /// Sets how many segments are filled.
    /// </summary>
    public int fillAmount
	{
		get {
			return mFillAmount;
		}
		set {
			// Clamped against mNumSegments, not kMaxSegments: with 8 segments, setting 12 stores
			// 8. Lowering numSegments later does not clamp it again.
			int v = Mathf.Clamp(value, 0, mNumSegments);
			
			if (mFillAmount != v) {
				mFillAmount = v;
				mChanged = true;
			}
		}
	}




	public Color unlitTint
	{
		get
		{
			return mUnlitTint;
		}
		set
		{
			// Fill multiplies the widget color by each tint per segment, so white leaves the color
			// unchanged.
			mUnlitTint = value;
            mChanged = true;
        }
	}




    public Color litTint
    {
        get
        {
            return mLitTint;
        }
        set
        {
            mLitTint = value;
            mChanged = true;
        }
    }



    public Color availableTint
    {
        get
        {
            return mAvailableTint;
        }
        set
        {
            mAvailableTint = value;
            mChanged = true;
        }
    }


    public int numSegments
    {
        get
        {
            return mNumSegments;
        }
        set
        {
            // Fill divides the widget width by this count, so the count sets the width of every
            // segment.
            int v = Mathf.Clamp(value, 0, kMaxSegments);

            if (mNumSegments != v)
            {
                mNumSegments = v;
                mChanged = true;
                
            }
        }
    }



	public int numHighlighted
	{
		get
		{
			return mHighlightedAmount;
		}
		set
		{
			// Clamped to kMaxSegments, not to the fill. Fill treats any value at or above
			// fillAmount as highlighting every filled segment.
			int v = Mathf.Clamp(value, 0, kMaxSegments);
			
			if (mHighlightedAmount != v) {
				if( mHighlightedAmount > mFillAmount){
					mHighlightedAmount = mFillAmount;
				}
				mHighlightedAmount = v;
				mChanged = true;
			}
		}
	}

	/// <summary>
	/// Border of the lit sprite.
	/// </summary>
	public override Vector4 border
	{
		get { 
			UISpriteData sp = GetLitAtlasSprite();
			// Order is left, bottom, right, top; with no sprite the result is zero.
			if (sp == null )return Vector2.zero;
			return new Vector4(sp.borderLeft, sp.borderBottom, sp.borderRight, sp.borderTop);
		}
	}

	/// <summary>
	/// Make sure that the filled sprite has even dimensions.
	/// </summary>
	
	public override int minWidth { get {
			Vector4 b = border;
			if(atlas != null){
				// Atlas sprites can be trimmed and/or downscaled so the border properties
				// do not necessarily reflect the real size correctly. In these cases, we want
				// to return the precise minimum size of the widget.
				b = b* atlas.pixelSize;
			}
			
			// An odd sum is rounded up to even: left 3 and right 4 give 7, returned as 8 unless
			// the base minimum is larger.
			int horizontal = Mathf.RoundToInt(b.x +b.z);
			
			return Mathf.Max(base.minWidth, ((horizontal  & 1) == 1) ? horizontal + 1 : horizontal);
		}}
	
	/// <summary>
	/// Make sure that the filled sprite has even dimensions.
	/// </summary>
	
	public override int minHeight { get {
			Vector4 b = border;
			if(atlas != null){
				// Atlas sprites can be trimmed and/or downscaled so the border properties
				// do not necessarily reflect the real size correctly. In these cases, we want
				// to return the precise minimum size of the widget.
				b = b * atlas.pixelSize;			
			}
			
			// Same even rounding, applied to the bottom plus top borders.
			int vertical = Mathf.RoundToInt(b.y  + b.w );
			return Mathf.Max(base.minHeight, ((vertical & 1) == 1) ? vertical + 1 : vertical);
		}}




    /// <summary>
    /// Sprite used for drawing the widget.
    /// </summary>
    public UISpriteData GetLitAtlasSprite()
    {
        // A cleared flag discards the cache so that the sprite is looked up again.
        if (!mLitSpriteSet) mLitSprite = null;

        if (mLitSprite == null && mAtlas != null)
        {
            if (!string.IsNullOrEmpty(mLitSpriteName))
            {
                // A name the atlas lacks returns null without a fallback. Only an empty name falls
                // back to the first sprite, and its name is then adopted.
                UISpriteData sprite = mAtlas.GetSprite(mLitSpriteName);
                if (sprite == null) return null;
                SetLitAtlasSprite(sprite);
            }

            if (mLitSprite == null && mAtlas.spriteList.Count > 0)
            {
                UISpriteData sprite = mAtlas.spriteList[0];

                if (sprite == null) return null;
                SetLitAtlasSprite(sprite);

                if (mLitSprite == null)
                {
                    Debug.LogError(mAtlas.name + " seems to have a null sprite!");
                    return null;
                }
                mLitSpriteName = mLitSprite.name;
            }
        }
        return mLitSprite;
    }



    /// <summary>
    /// Sprite used for drawing the widget.
    /// </summary>
    public UISpriteData GetUnlitAtlasSprite()
    {
        if (!mUnlitSpriteSet) mUnlitSprite = null;

        if (mUnlitSprite == null && mAtlas != null)
        {
            // Same lookup rules as GetLitAtlasSprite, applied to the unlit sprite.
            if (!string.IsNullOrEmpty(mUnlitSpriteName))
            {
                UISpriteData sprite = mAtlas.GetSprite(mUnlitSpriteName);
                if (sprite == null) return null;
                SetUnlitAtlasSprite(sprite);
            }

            if (mUnlitSprite == null && mAtlas.spriteList.Count > 0)
            {
                UISpriteData sprite = mAtlas.spriteList[0];

                if (sprite == null) return null;
                SetUnlitAtlasSprite(sprite);

                if (mUnlitSprite == null)
                {
                    Debug.LogError(mAtlas.name + " seems to have a null sprite!");
                    return null;
                }
                mUnlitSpriteName = mUnlitSprite.name;
            }
        }
        return mUnlitSprite;
    }



    // Get the atlas sprite for the focus part
    public UISpriteData GetFocusAtlasSprite()
    {
        if (!mAvailableSpriteSet) mAvailableSprite = null;

        if (mAvailableSprite == null && mAtlas != null)
        {
            // Same lookup rules as GetLitAtlasSprite, applied to the available sprite.
            if (!string.IsNullOrEmpty(mAvailableSpriteName))
            {
                UISpriteData sprite = mAtlas.GetSprite(mAvailableSpriteName);
                if (sprite == null) return null;
                SetFocusAtlasSprite(sprite);
            }

            if (mAvailableSprite == null && mAtlas.spriteList.Count > 0)
            {
                UISpriteData sprite = mAtlas.spriteList[0];

                if (sprite == null) return null;
                SetFocusAtlasSprite(sprite);

                if (mAvailableSprite == null)
                {
                    Debug.LogError(mAtlas.name + " seems to have a null sprite!");
                    return null;
                }
                mAvailableSpriteName = mAvailableSprite.name;
            }
        }
        return mAvailableSprite;
    }




    /// <summary>
    /// Set the atlas sprite directly.
    /// </summary>
    protected void SetLitAtlasSprite(UISpriteData sp)
    {
        // Marks the widget changed and the sprite as resolved. Passing null clears the sprite but
        // keeps the previous sprite's name, or an empty name if none was cached.
        mChanged = true;
        mLitSpriteSet = true;

        if (sp != null)
        {
            mLitSprite = sp;
            mLitSpriteName = mLitSprite.name;
        }
        else
        {
            mLitSpriteName = (mLitSprite != null) ? mLitSprite.name : "";
            mLitSprite = sp;
        }
    }


    /// <summary>
    /// Set the atlas sprite directly.
    /// </summary>
    protected void SetUnlitAtlasSprite(UISpriteData sp)
    {
        mChanged = true;
        mUnlitSpriteSet = true;

        if (sp != null)
        {
            mUnlitSprite = sp;
            mUnlitSpriteName = mUnlitSprite.name;
        }
        else
        {
            mUnlitSpriteName = (mUnlitSprite != null) ? mUnlitSprite.name : "";
            mUnlitSprite = sp;
        }
    }


    /// <summary>
    /// Set the atlas sprite directly.
    /// </summary>
    protected void SetFocusAtlasSprite(UISpriteData sp)
    {
        mChanged = true;
        mAvailableSpriteSet = true;

        if (sp != null)
        {
            mAvailableSprite = sp;
            mAvailableSpriteName = mAvailableSprite.name;
        }
        else
        {
            mAvailableSpriteName = (mAvailableSprite != null) ? mAvailableSprite.name : "";
            mAvailableSprite = sp;
        }
    }


    public override void Update()
    {
        base.Update();

        // After any change, or when a name setter cleared a flag, every cached sprite is dropped
        // and the flags are set again. OnFill then reloads all three sprites from their names, and
        // mChanged stays set so the geometry is rebuilt.
        if (mChanged || !mLitSpriteSet || !mUnlitSpriteSet || !mAvailableSpriteSet)
        {
            mLitSpriteSet = true;
            mLitSprite = null;

            mUnlitSpriteSet = true;
            mUnlitSprite = null;

            mAvailableSpriteSet = true;
            mAvailableSprite = null;

            mChanged = true;
        }
    }




    /// <summary>
    /// Fill the buffers.
    /// </summary>

    public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
    {
        // Sprite data and texture coordinates are refreshed only when the widget has a texture;
        // Fill still runs without one.
        Texture tex = mainTexture;

        if (tex != null)
        {
            // Adopt the new atlas sprites
            if (mLitSprite == null ) mLitSprite = atlas.GetSprite(litSpriteName);
            // If any of the three sprites is missing from the atlas, no geometry is added.
            if (mLitSprite == null) return;

            if (mUnlitSprite == null ) mUnlitSprite = atlas.GetSprite(unlitSpriteName);
            if (mUnlitSprite == null) return;

            if (mAvailableSprite == null) mAvailableSprite = atlas.GetSprite(focusSpriteName);
            if (mAvailableSprite == null) return;

            mOuterUVLit.Set(mLitSprite.x, mLitSprite.y, mLitSprite.width, mLitSprite.height);
            // The inner rect is the sprite shrunk by its borders. A 30×20 sprite at (100, 50) with
            // left and right borders of 4 and top and bottom borders of 3 gives (104, 53, 22, 14)
            // in pixels before conversion.
            mInnerUVLit.Set(mLitSprite.x + mLitSprite.borderLeft, mLitSprite.y + mLitSprite.borderTop, mLitSprite.width - mLitSprite.borderLeft - mLitSprite.borderRight, mLitSprite.height - mLitSprite.borderBottom - mLitSprite.borderTop);

            // ConvertToTexCoords turns the pixel rects into coordinates relative to the texture's
            // width and height.
            mOuterUVLit = NGUIMath.ConvertToTexCoords(mOuterUVLit, tex.width, tex.height);
            mInnerUVLit = NGUIMath.ConvertToTexCoords(mInnerUVLit, tex.width, tex.height);


            mOuterUVUnlit.Set(mUnlitSprite.x, mUnlitSprite.y, mUnlitSprite.width, mUnlitSprite.height);
            mInnerUVUnlit.Set(mUnlitSprite.x + mUnlitSprite.borderLeft, mUnlitSprite.y + mUnlitSprite.borderTop, mUnlitSprite.width - mUnlitSprite.borderLeft - mUnlitSprite.borderRight, mUnlitSprite.height - mUnlitSprite.borderBottom - mUnlitSprite.borderTop);

            mOuterUVUnlit = NGUIMath.ConvertToTexCoords(mOuterUVUnlit, tex.width, tex.height);
            mInnerUVUnlit = NGUIMath.ConvertToTexCoords(mInnerUVUnlit, tex.width, tex.height);


            mOuterUVAvailable.Set(mAvailableSprite.x, mAvailableSprite.y, mAvailableSprite.width, mAvailableSprite.height);
            mInnerUVAvailable.Set(mAvailableSprite.x + mAvailableSprite.borderLeft, mAvailableSprite.y + mAvailableSprite.borderTop, mAvailableSprite.width - mAvailableSprite.borderLeft - mAvailableSprite.borderRight, mAvailableSprite.height - mAvailableSprite.borderBottom - mAvailableSprite.borderTop);

            mOuterUVAvailable = NGUIMath.ConvertToTexCoords(mOuterUVAvailable, tex.width, tex.height);
            mInnerUVAvailable = NGUIMath.ConvertToTexCoords(mInnerUVAvailable, tex.width, tex.height);


        }

        Fill(verts, uvs, cols);
    }



    private Vector4 drawingDimensions
	{
		get
		{
			// Without a lit sprite, the full widget rectangle from the origin is returned.
			if (mLitSprite == null) return new Vector4(0f, 0f, (float)mWidth, (float)mHeight);

			int plef = mLitSprite.paddingLeft;
			int pbot = mLitSprite.paddingBottom;
			int prig = mLitSprite.paddingRight;
			int ptop = mLitSprite.paddingTop;

			Vector2 offset = pivotOffset;

			int tw = mLitSprite.width + mLitSprite.paddingLeft + mLitSprite.paddingRight;
			int th = mLitSprite.height + mLitSprite.paddingBottom + mLitSprite.paddingTop;

			// An odd padded size adds one pixel of padding on the right or top. With width 10,
			// left padding 1 and right padding 2, tw is 13 and prig becomes 3, so x and z are 1/13
			// and 10/13 before the pivot shift and scaling.
			if ((tw & 1) == 1) ++prig;
			if ((th & 1) == 1) ++ptop;

			float invW = 1f / tw;
			float invH = 1f / th;
 
			Vector4 v = new Vector4(plef * invW,
				pbot * invH,
				(tw - prig) * invW,
				(th - ptop) * invH);

			v.x -= offset.x;
			v.y -= offset.y;
			v.z -= offset.x;
			v.w -= offset.y;

			v.x *= mWidth;
			v.y *= mHeight;
			v.z *= mWidth;
			v.w *= mHeight;

			return v;
		}
	}

	/// <summary>
	/// Adds a padding term, subtracts the pivot shift across the whole widget, and steps iSeg times
	/// by segmentWidth plus mSpacingAdjust, the same stride Fill uses. It reads mLitSprite, so a
	/// lit sprite must already be resolved.
	/// </summary>
	public float GetSegmentX(int iSeg)
	{
		float totalSpacing = (mNumSegments-1) * -mSpacingAdjust;
		float segmentWidth = (mWidth + totalSpacing) / mNumSegments;
		float fScaleToWidth = 1.0f / (float)(segmentWidth);
		float xseg = mLitSprite.paddingLeft * fScaleToWidth;

		return xseg - pivotOffset.x * mWidth + (segmentWidth + mSpacingAdjust) * iSeg ;
	}

	protected void Fill (BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		if (mLitSprite == null) return;

		// We only support slices at the moment.
		if (!mLitSprite.hasBorder)
		{
			return;
		}

		// Where is our border?
		Vector4 b = border*atlas.pixelSize;


		// Pivot offset is where the sprite is located in 0..1 normalized coordinates.
		Vector2 offset = pivotOffset;

		// The lit sprite's border and padding lay out every segment, whatever sprite that segment
		// shows. With width 200, 8 segments and spacing 4, the total spacing is -28, so each
		// segment is 21.5 wide and the stride is 25.5; the last segment starts at 178.5 and ends
		// at 200.
		float totalSpacing = (mNumSegments - 1)* -mSpacingAdjust;
		float segmentWidth = (mWidth + totalSpacing) / mNumSegments;

		float fScaleToWidth = 1.0f / (float)(segmentWidth);
		float fScaleToHeight = 1.0f / (float)(mHeight);

		// Positions 0 and 3 are the padded outer edges and 1 and 2 the inner border edges, first
		// as fractions of one segment's width and of the widget height.
		mTemp1[0].x = mLitSprite.paddingLeft * fScaleToWidth;
		mTemp1[0].y = mLitSprite.paddingBottom * fScaleToHeight;
		mTemp1[3].x = 1f - mLitSprite.paddingRight * fScaleToWidth;
		mTemp1[3].y = 1f - mLitSprite.paddingTop * fScaleToHeight;
		mTemp1[1].x = mTemp1[0].x + fScaleToWidth * b.x;
		mTemp1[1].y = mTemp1[0].y + fScaleToHeight * b.y;
		mTemp1[2].x = mTemp1[3].x - fScaleToWidth * b.z;
		mTemp1[2].y = mTemp1[3].y - fScaleToHeight * b.w;

		for (int i = 0; i < 4; ++i)
		{
			// x becomes pixels within one segment, shifted by the pivot across the whole widget
			// width; y is shifted by the pivot and then scaled to the height.
			mTemp1[i].x *= segmentWidth;
			mTemp1[i].x -= offset.x * mWidth;
			mTemp1[i].y -= offset.y;
			mTemp1[i].y *= mHeight;
		}

		float tileX = 0;

		for (int tile = 0; tile < mNumSegments; ++tile)
		{
            // The widget color is faded by the panel alpha, then multiplied by the tint of the
            // chosen state.
            var c = color;
            c.a *= mPanel.finalAlpha;

			// Segments below fillAmount are filled, and the last numHighlighted of them use the
			// available sprite. With 8 segments, fill 5 and highlight 2, segments 0–2 are lit, 3–4
			// are available and 5–7 are unlit.
			if (tile < mFillAmount)
            {
                if (tile >= (mFillAmount - mHighlightedAmount))
                {
                    mTemp2[0] = new Vector2(mOuterUVAvailable.xMin, mOuterUVAvailable.yMin);
                    mTemp2[1] = new Vector2(mInnerUVAvailable.xMin, mInnerUVAvailable.yMin);
                    mTemp2[2] = new Vector2(mInnerUVAvailable.xMax, mInnerUVAvailable.yMax);
                    mTemp2[3] = new Vector2(mOuterUVAvailable.xMax, mOuterUVAvailable.yMax);
                    c *= mAvailableTint;
                }
                else
                {
                    mTemp2[0] = new Vector2(mOuterUVLit.xMin, mOuterUVLit.yMin);
                    mTemp2[1] = new Vector2(mInnerUVLit.xMin, mInnerUVLit.yMin);
                    mTemp2[2] = new Vector2(mInnerUVLit.xMax, mInnerUVLit.yMax);
                    mTemp2[3] = new Vector2(mOuterUVLit.xMax, mOuterUVLit.yMax);
                    c *= mLitTint;
                }
			}
			else
            {
                mTemp2[0] = new Vector2(mOuterUVUnlit.xMin, mOuterUVUnlit.yMin);
                mTemp2[1] = new Vector2(mInnerUVUnlit.xMin, mInnerUVUnlit.yMin);
                mTemp2[2] = new Vector2(mInnerUVUnlit.xMax, mInnerUVUnlit.yMax);
                mTemp2[3] = new Vector2(mOuterUVUnlit.xMax, mOuterUVUnlit.yMax);
                c *= mUnlitTint;
            }
            // An atlas with premultiplied alpha needs the color converted to match.
            Color32 col = (atlas.premultipliedAlpha) ? NGUITools.ApplyPMA(c) : c;

            // Nine quads per segment, one for each cell of the 3×3 slice grid. Each quad adds four
            // vertices, four UVs and four colors in the same corner order.
            for (int x = 0; x < 3; ++x)
			{
				int x2 = x + 1;

				for (int y = 0; y < 3; ++y)
				{
					int y2 = y + 1;

					verts.Add(new Vector3(mTemp1[x].x + tileX, mTemp1[y].y));
					verts.Add(new Vector3(mTemp1[x].x + tileX, mTemp1[y2].y));
					verts.Add(new Vector3(mTemp1[x2].x + tileX, mTemp1[y2].y));
					verts.Add(new Vector3(mTemp1[x2].x + tileX, mTemp1[y].y));

					uvs.Add(new Vector2(mTemp2[x].x, mTemp2[y].y));
					uvs.Add(new Vector2(mTemp2[x].x, mTemp2[y2].y));
					uvs.Add(new Vector2(mTemp2[x2].x, mTemp2[y2].y));
					uvs.Add(new Vector2(mTemp2[x2].x, mTemp2[y].y));

					cols.Add(col);
					cols.Add(col);
					cols.Add(col);
					cols.Add(col);
				}
			}
			// Advances by the segment width plus the spacing, which matches the stride in
			// GetSegmentX.
			tileX +=  segmentWidth + mSpacingAdjust;
		}
	}


}
