/*
 * Draws a full-screen tinted overlay whose alpha moves between 0 and 1, to fade to or from black
 * or white. BeginFade sets the direction and starting alpha, and UpdateAndRender, called where
 * Unity GUI drawing is allowed (OnGUI), advances the alpha by speed times frame time, stops at
 * either end and draws the overlay. One white pixel tinted through GUI.color serves for both
 * colours. The loading-message type becomes a fade to black plus a flag that keeps a loading
 * texture drawn in the lower right until a later decreasing fade reaches zero.
 */
using System;
using UnityEngine;

public class ScreenFader
{
    private Texture m_WhiteTexture;

    /// <summary>
    /// Overlay alpha, clamped to 0..1. Before any BeginFade, the value 1 with type None draws a
    /// fully opaque white overlay.
    /// </summary>
    private float m_fFadeValue = 1.0f;
    /// <summary>
    /// Alpha change per second; at 1.5 a full fade takes about 0.67 seconds.
    /// </summary>
    private float m_fFadeSpeed = 1.5f;
    /// <summary>
    /// +1 while fading in, -1 while fading out, 0 when idle; IsFading reads only this.
    /// </summary>
    private float m_fFadeDir = 0;
    
    public enum EFadeType
    {
        EFadeToBlack,
        EFadeToBlackWithLoadingMessage,
        EFadeToWhite,
        EFadeFromBlack,
        EFadeFromWhite,
		None
    }
    
	/// <summary>
	/// Picks only the overlay colour; every type except the two black ones tints white, including
	/// None.
	/// </summary>
	private EFadeType m_eFadeType = EFadeType.None;
    /// <summary>
    /// Cleared only when a decreasing fade reaches 0, so it also survives a following fade to
    /// white.
    /// </summary>
    private bool m_bLoadingMessage = false;
    
    public ScreenFader()
    {
        // Initialise the white texture
        Texture2D pixel = new Texture2D(1, 1, TextureFormat.RGB24, false);
        pixel.SetPixels(new Color[]{ Color.white });
        // Apply uploads the pixel set above; without it the texture would not show white.
        pixel.Apply();
        m_WhiteTexture = pixel;
    }

    public void SetFadeSpeed(float fFadeSpeed)
    {
        DebugUtil.Assert(fFadeSpeed > 0.0f, "ScreenFade.SetFadeSpeed() ERROR fFadeSpeed must be >= 0.0f");
        m_fFadeSpeed = fFadeSpeed;
    }
    
    // Sets the fade speed to give a fade in the specified time in seconds
    public void SetFadeTime(float fFadeTime)
    {
        DebugUtil.Assert(fFadeTime > 0.0f, "ScreenFade.SetFadeTime() ERROR fFadeTime must be >= 0.0f");
        // For example, 2 seconds gives a speed of 0.5 per second.
        m_fFadeSpeed = 1.0f / fFadeTime;
    }
    
    public void SetFadeType(EFadeType eFadeType)
    {
        // Changes only the colour; the current alpha and direction carry on.
        m_eFadeType = eFadeType;
    }

    public void BeginFade(EFadeType eType)
    {
        if (eType == EFadeType.EFadeToBlackWithLoadingMessage)
        {
            // Stored as a plain black fade so the colour test in UpdateAndRender tints it black.
            eType = EFadeType.EFadeToBlack;
            m_bLoadingMessage = true;
        }
        
        // Fades to a colour start transparent and rise; all other types, None included, start
        // opaque and fall.
        if ( eType == EFadeType.EFadeToBlack || eType == EFadeType.EFadeToWhite )
        {
            m_fFadeDir = +1;
            m_fFadeValue = 0;
        }
        else
        {
            m_fFadeDir = -1;
            m_fFadeValue = 1;
        }
        m_eFadeType = eType;
    }

    public bool IsFading()
    {
        return m_fFadeDir != 0;
    }

    /// <summary>
    /// With speed 1.5 and a step of 0.1 seconds, the alpha moves 0.15 per call.
    /// </summary>
    public void UpdateAndRender(float fTimeStep)
    {
        // Update the fading
        m_fFadeValue = MathUtil.Clamp( m_fFadeValue + m_fFadeDir * m_fFadeSpeed * fTimeStep, 0.0f, 1.0f);
        // Check if we have hit the end of the fade
        if ( m_fFadeDir > 0.0f && m_fFadeValue >= 1.0f )
        {
            m_fFadeDir = 0.0f;
        }
        if ( m_fFadeDir < 0.0f && m_fFadeValue <= 0.0f )
        {
            m_fFadeDir = 0.0f;
            m_bLoadingMessage = false;
        }

        // Render the fade main image - only render if the fade is > 0
        if ( m_fFadeValue > 0.0f && m_WhiteTexture != null )
        {
            // The overlay rectangle spans the display resolution.
            int iWidthPixels = Screen.currentResolution.width;
            int iHeightPixels = Screen.currentResolution.height;

            // Draw the texture covering the whole screen at at the appropriate alpha
            Rect xRect = new Rect(0, 0, iWidthPixels, iHeightPixels);
            if (m_eFadeType == EFadeType.EFadeToBlack || m_eFadeType == EFadeType.EFadeFromBlack)
            {
                GUI.color = new Color(0.0f, 0.0f, 0.0f, m_fFadeValue);
            }
            else
            {
                GUI.color = new Color(1.0f, 1.0f, 1.0f, m_fFadeValue);
            }
            if (m_fFadeValue > 0.0f)
            {
                GUI.DrawTexture(xRect, m_WhiteTexture, ScaleMode.StretchToFill, true);

                if (m_bLoadingMessage)
                {
                    iWidthPixels = ScreenResizeManager.width;
                    iHeightPixels = ScreenResizeManager.height;

                    // Render a loading texture with fade level applied
                    UnityEngine.Object pLoadTexture = GlobalResources.FindByName("LoadingTexture");
                    if ( pLoadTexture != null )
                    {
                        Texture pTexture = pLoadTexture as Texture;
                        if (pTexture != null)
                        {
                            // At a height of 720: size Y 36, size X 144, so the rect sits at width
                            // minus 180, y 648, 144 by 36, before the viewport offset.
                            float fClickSizeY = ScreenResizeManager.height / 20.0f;
                            float fClickSizeX = fClickSizeY * 4.0f;
                            Rect xLoadRect = new Rect(iWidthPixels - (fClickSizeX + fClickSizeY * 1.0f), iHeightPixels - fClickSizeY * 2.0f, fClickSizeX, fClickSizeY);
                            xLoadRect.x += ScreenResizeManager.ViewportOffset.x;
                            xLoadRect.y += ScreenResizeManager.ViewportOffset.y;
                            
                            // Same alpha as the overlay, so the message fades with it.
                            GUI.color = new Color(1.0f, 1.0f, 1.0f, m_fFadeValue);
                            GUI.DrawTexture(xLoadRect, pTexture, ScaleMode.StretchToFill, true);
                        }
                    }
                }
            }
        }
    }
}
