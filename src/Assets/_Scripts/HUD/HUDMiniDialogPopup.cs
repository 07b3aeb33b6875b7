/*
 * A single speech-bubble popup. Show sets the quoted text and face texture, plays the tweeners
 * forward and activates the object, while Hide either deactivates at once or plays the tweeners
 * backwards. Update deactivates the object once it is hidden and no tweener is running, and it
 * clears the face texture.
 */
using UnityEngine;

public class HUDMiniDialogPopup : MonoBehaviour
{
    //-- PUBLIC METHODS -- //
    public UILabel          m_Text;
    public UISprite         m_SpeechBubble;
    public UITexture        m_FaceTexture;
    public GameObject       m_Tweeners;

    public bool IsActive()
    {
        return gameObject.activeInHierarchy;
    }

    public void Update()
    {
        if( !m_bVisible && !IsTweening() )
        {
            // Hidden and done tweening
            NGUITools.SetActive( gameObject, false );
            m_FaceTexture.material.mainTexture = null; // Release photo picture
        }
    }

    public void Show( string strText, Texture texCharFace )
    {
        m_Text.text = string.Format( "\"{0}\"", strText );
        
        // New material so we don't ref the null one for all..
        Material mat = new Material( m_FaceTexture.material );
        mat.mainTexture = texCharFace;
        m_FaceTexture.material = mat;
        
        m_bVisible = true;
        Tween( true );
        
        NGUITools.SetActive( gameObject, true );
    }

    public void Hide( bool bInstant )
    {
        m_bVisible = false;
        
        if( bInstant )
        {
            NGUITools.SetActive( gameObject, false );
        }
        else
        {
            Tween( false );
        }
    }

    private bool IsTweening()
    {
        for( int i = 0; i < m_aTweeners.Length; i++ )
        {
            // m_aTweeners is filled lazily by Tween, so this check relies on Tween having run at
            // least once.
            if( m_aTweeners[i].enabled ) { return true; }
        }
        
        return false;
    }

    private void Tween( bool bForwards )
    {
        if( m_aTweeners == null )
        {
            m_aTweeners = m_Tweeners.GetComponents<UITweener>();
        }
        
        for( int i = 0; i < m_aTweeners.Length; i++ )
        {
            m_aTweeners[i].Play( bForwards );
            
            // Forward play restarts from the beginning, so each Show replays the full intro.
            if( bForwards ) { m_aTweeners[i].Reset(); }
        }
    }

    //-- PROTECTED DATA --//
    protected bool          m_bVisible;
    protected UITweener[]   m_aTweeners;
}
