/*
 * Queues mini dialogs and shows them one at a time in three fixed popups: top, left and right.
 * Show only appends a HUDMiniDialog bound to the popup for its position. Update, given a time
 * step, counts down the head entry's delay and shows it once no popup is active, then counts down
 * its duration, hides it and drops it. HUDMiniDialog is the plain record the queue holds.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUDMiniDialogs
{
    public HUDMiniDialogs( HUD hud )
    {
        m_HUD = hud;

        GameObject hud2dRoot = m_HUD.Get2DRoot();

        // Index 0 is top, 1 is left and 2 is right; Show and IsTopMiniDialogActive depend on this
        // order.
        m_aMiniDialogPopups[0] = SceneUtil.FindChildGameObject( hud2dRoot, "HUD_MiniDialog_Top", true ).GetComponent<HUDMiniDialogPopup>();
        m_aMiniDialogPopups[1] = SceneUtil.FindChildGameObject( hud2dRoot, "HUD_MiniDialog_Left", true ).GetComponent<HUDMiniDialogPopup>();
        m_aMiniDialogPopups[2] = SceneUtil.FindChildGameObject( hud2dRoot, "HUD_MiniDialog_Right", true ).GetComponent<HUDMiniDialogPopup>();

        m_aMiniDialogPopups[0].Hide( true );
        m_aMiniDialogPopups[1].Hide( true );
        m_aMiniDialogPopups[2].Hide( true );
    }

    public void Show( string strText, Texture charTexture, float fDuration, float fDelay, EMiniDialogPosition ePos )
    {
        HUDMiniDialog md = new HUDMiniDialog( strText, charTexture, fDuration, fDelay, ePos );

        if( ePos == EMiniDialogPosition.Left )
        {
            md.dlg = m_aMiniDialogPopups[1];
        }
        else if( ePos == EMiniDialogPosition.Right )
        {
            md.dlg = m_aMiniDialogPopups[2];
        }
        else
        {
            // Any position other than Left or Right falls back to the top popup.
            md.dlg = m_aMiniDialogPopups[0];
        }

        m_MiniDialogs.Add( md );
    }

    public void CleanUp()
    {
        for( int i = 0; i < 3; i++ )
        {
            m_aMiniDialogPopups[i].Hide( true );
        }

        m_MiniDialogs.Clear();
    }

    public void Update(float fTimeStep)
    {
        if (m_MiniDialogs.Count > 0)
        {
            if (m_MiniDialogs[0].bActive)
            {
                m_MiniDialogs[0].fDuration -= fTimeStep;
                if (m_MiniDialogs[0].fDuration <= 0)
                {
                    m_MiniDialogs[0].dlg.Hide(false);
                    m_MiniDialogs.RemoveAt(0);
                }
            }

            // Checked again after a removal, so the next entry's delay starts counting down in the
            // same step.
            if (m_MiniDialogs.Count > 0 && !m_MiniDialogs[0].bActive)
            {
                m_MiniDialogs[0].fDelay -= fTimeStep;
                // If the delay has expired but a popup is still active (for example, the previous
                // one tweening out), the entry waits with its delay at or below zero. It shows on
                // the first step when all popups are free.
                if (m_MiniDialogs[0].fDelay <= 0)
                {
                    // Make sure all dialogs are free right now..
                    bool bOccupied = m_aMiniDialogPopups[0].IsActive() ||
                                     m_aMiniDialogPopups[1].IsActive() ||
                                     m_aMiniDialogPopups[2].IsActive();

                    if (!bOccupied)
                    {
                        m_MiniDialogs[0].bActive = true;
                        m_MiniDialogs[0].dlg.Show( m_MiniDialogs[0].strText, m_MiniDialogs[0].charTex );
                    }
                }
            }
        }
    }

    public bool IsDialogActive()
    {
        // True while anything is queued, including entries still waiting on their delay.
        return m_MiniDialogs.Count > 0;
    }

    public bool IsTopMiniDialogActive()
    {
        return m_aMiniDialogPopups[0].gameObject.activeInHierarchy;
    }

    //-- PRIVATE DATA --//
    private List<HUDMiniDialog>     m_MiniDialogs = new List<HUDMiniDialog>();
    private HUD                     m_HUD;
    private HUDMiniDialogPopup[]    m_aMiniDialogPopups = new HUDMiniDialogPopup[3];
}

public class HUDMiniDialog
{
    public HUDMiniDialog( string text, Texture charTexture, float duration, float delay, EMiniDialogPosition pos )
    {
        strText = text;
        charTex = charTexture;
        fDuration = duration;
        fDelay = delay;
        ePos = pos;
    }

    public bool                     bActive;
    public string                   strText;
    public Texture                  charTex;
    public float                    fDuration;
    public float                    fDelay;
    public EMiniDialogPosition      ePos;
    public HUDMiniDialogPopup       dlg;
};
