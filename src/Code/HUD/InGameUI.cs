/*
 * Sets up the in-game UI by locating its scene roots, registering their screens with the
 * UIScreenManager singleton, and fetching the blur component and the blurred backdrop quad.
 * Gameplay calls Update each frame to advance the screens on unpausable time and to fade the
 * backdrop in while a main screen is up and out otherwise. ActivateScreen decides whether to
 * recapture the blurred game image before passing the request on. Deinit must be called before the
 * level unloads.
 */
using UnityEngine;

public class InGameUI
{
	protected Gameplay				m_Gameplay;

	protected UIScreenManager		m_UIScreenManager;

	protected GameObject			m_UIRoot;

	protected ScreenBlur			m_ScreenBlur;
	protected UITexture				m_BlurredScreenQuad;
	protected float					m_fBlurredQuadFade;

	/////////////////////////////////////////////////

	public InGameUI( Gameplay gameplayScript )
	{
		m_Gameplay = gameplayScript;
			
		m_UIScreenManager = UIScreenManager.GetInstance();
		// The manager is initialised before screens are added from the two roots below.
		m_UIScreenManager.Init();

		m_UIRoot = SceneUtil.FindChildGameObject( GameObject.Find( "[InGameUI]") , "InGameUI_Root" , true );
		DebugUtil.Assert( m_UIRoot != null , "InGameUI_Root not found!");
		m_UIRoot.SetActive(true);

		m_UIScreenManager.AddScreens( m_UIRoot , null );

		GameObject Global_Root = SceneUtil.FindGameObject( "Global_Root" , true );
		DebugUtil.Assert( Global_Root != null , "Global_Root not found!");

		m_UIScreenManager.AddScreens( Global_Root , null);

		// The UI camera object is made active, but its Camera component is then disabled; the
		// ScreenBlur on that object is still used for captures.
		SceneUtil.SetActive("[InGameUI]", "InGameUI_Camera", true);

		GameObject inGameCamObj = SceneUtil.FindGameObject( "InGameUI_Camera" , true );
		inGameCamObj.camera.enabled = false;

		m_ScreenBlur = GameObject.Find("InGameUI_Camera").GetComponent< ScreenBlur >();
		m_BlurredScreenQuad = SceneUtil.FindChildGameObject( GameObject.Find( "[InGameUI]" ), "InGameUI_BlurredScreenCapture", true ).GetComponent< UITexture >();

		PTGlobalInfoBar.GetInstance().Hide( true );
	}

	// Called before this singleton gets destroyed by LoadLevel
	public void Deinit()
	{
		m_UIScreenManager.Deinit();
	}
	
	// Update is called once per frame
	public void Update()
	{
		if( m_UIScreenManager.IsActive() )
		{
			m_UIScreenManager.Process( m_Gameplay.GetUnpausableDeltaTime() );
		}

		UpdateUIBackdrop();
	}

	public void ActivateScreen( string strScreen , EUIScreenActivate eActivateType )
	{
		// Ignore exiting screen activations
		if ( eActivateType != EUIScreenActivate.ExitUI )
		{
			// Recapturing is only considered when no main screen or modal dialog already covers
			// the game, or when the target is one of the listed screens.
			if ( ( !m_UIScreenManager.IsMainScreenActive() && !m_UIScreenManager.IsModalDialogActive() )//if we aren't already covered..
					|| strScreen == "ChallengeFailed" || strScreen == "ChallengeResults" 
					|| strScreen == "EndlessResults" || strScreen == "Dialog_Story" 
					|| strScreen == "Dialog_PerkSelect" || strScreen == "Dialog_Tutorial" ) //or we're going to a unique non-blurring screen..
			{
				// Recapture only while the backdrop is at most half faded in, so a screen change
				// over an already visible backdrop reuses the existing blurred image.
				if (m_fBlurredQuadFade <= 0.5f)
				{
					m_ScreenBlur.UpdateBlurredTexture();
				}

				if( strScreen == "Dialog_PerkSelect" )
				{
					// The perk dialog shows the backdrop at full strength at once instead of
					// fading it in.
					m_fBlurredQuadFade = 1.0f;
				}
			}
		}

		m_UIScreenManager.ActivateScreen( strScreen , eActivateType );
	}
	
	///////////////////////////////////////////////////////
	public void DebugRender()
	{

	}

	///////////////////////////////////////////////////////
	// Updates the semi-transparent gray frame that goes around the game
	protected void UpdateUIBackdrop()
	{
		// At 3 per second the backdrop goes from 0 to 1 in about a third of a second. Unpausable
		// time keeps it moving while the game is paused.
		const float	m_fBlurredScreenQuadFadeRate = 3.0f;

		float fDelta = m_Gameplay.GetUnpausableDeltaTime();

		if( m_fBlurredQuadFade > 0 )
		{	
			m_ScreenBlur.DealWithLostRenderTargets();

			// Float casts avoid integer division. At 1920x1080 the aspect is 1.78, so a quad y
			// scale of 2 becomes an x scale of about 3.56, matching the screen shape.
			float aspect = ( float )ScreenResizeManager.width / ( float )ScreenResizeManager.height;
			Vector3 newScale = m_BlurredScreenQuad.gameObject.transform.localScale;
			newScale.x = aspect*newScale.y;
			m_BlurredScreenQuad.gameObject.transform.localScale = newScale;

			float fade = m_fBlurredQuadFade;
        	Color newColor = new Color( 0.8f,0.8f,0.8f,fade);
			m_BlurredScreenQuad.color = newColor;

			m_BlurredScreenQuad.gameObject.SetActive( true );
		}
		else 
		{
			m_BlurredScreenQuad.gameObject.SetActive( false );
		}

		// The fade is stepped after the visibility decision, so the quad hides one frame after the
		// fade reaches zero.
		if( m_UIScreenManager.IsMainScreenActiveAndNotExiting() )
		{
			m_fBlurredQuadFade = MathUtil.Min( m_fBlurredQuadFade + fDelta * m_fBlurredScreenQuadFadeRate, 1.0f );
		}
		else
		{
			m_fBlurredQuadFade = MathUtil.Max( m_fBlurredQuadFade - fDelta * m_fBlurredScreenQuadFadeRate, 0 );
		}
	}

	public float GetUIBackdropAlpha()
	{
		return m_fBlurredQuadFade;
	}

	public bool IsActive()
	{
		return m_UIScreenManager.IsActive();
	}
}
