/*
 * Holds the per-perk data for one HUD button: the perk, its widgets, the throw-indicator fade
 * amount and the quantity.
 */
using UnityEngine;

public class HUDPerk
{
	public EPerk			m_ePerk;
	public GameDataPerk		m_Perk;
	public GameObject       m_HUDButton;
	public GameObject		m_ButtonRoot;
	public UILabel			m_ItemQuantityLabel;
	public UISprite         m_ItemSprite;
	public UISprite         m_TimerSprite;
	public UISprite         m_FrameSprite;		
	public UIPanel			m_ThrowIndicator;
	public float			m_fThrowIndicatorFade;	// fade amount
	public int				m_iQty;
}
