// Visible, centered over another object (right now mainly used for tutorials)

using UnityEngine;

/// <summary>
/// Runs a four-phase state machine in Update. Waiting lasts until the tagged object exists (or
/// manual activation is set) and SpawnDelay has run down; Active follows the object on screen;
/// Hiding lasts while the hide tweens play; Finished comes once ResetAndDisable has turned
/// everything off. Init must run before Update, Hide or Tween, because it fetches the tweeners they
/// use.
/// </summary>
public class HUDFloatingTutorialBox : MonoBehaviour {

	//--------------------------------------
	//- PUBLIC METHODS -
	//--------------------------------------
    
    public string ObjectChallengeTag = string.Empty;
    public GameObject BoxRoot;
    public GameObject ExtrasRoot;
	public float SpawnDelay;
	public float WorldYOfs = 0.3f;
	public UILabel Label;
    /// <summary>
    /// Lets the box show without a tagged object. While this is set, the Active phase does not hide
    /// when the object is missing.
    /// </summary>
    private bool          m_bManuallyActivated;

    private enum EPhase
    {
        Waiting,
        Active,
        Hiding,
        Finished
    }
    private EPhase        m_ePhase;
    private UITweener[]   m_aTweeners;
    /// <summary>
    /// Only read when ExtrasRoot is set, since only then is it fetched.
    /// </summary>
    private UITweener[]   m_aTweenersExtra;
    private float         m_fInitialDelay;
    private UITweener     m_LabelTweener;

    private bool          m_bShouldPulse;
	
	public void Init() {
		m_ePhase = EPhase.Waiting;
		m_fInitialDelay = SpawnDelay;
		m_bShouldPulse = false;
		
		// Setup tweener
		m_aTweeners = BoxRoot.GetComponents<UITweener>();
        m_bManuallyActivated = false;
        
        if (ExtrasRoot != null)
        {
            m_aTweenersExtra = ExtrasRoot.GetComponents<UITweener>();
        }
		
        if (Label != null)
        {
		    m_LabelTweener = Label.GetComponent<UITweener>();
		    // Whenever Label is set, its object must carry a UITweener.
		    m_LabelTweener.Skip();
		    Label.text = string.Empty;
        }
        else
        {
            m_LabelTweener = null;
        }

		NGUITools.SetActive( gameObject, true );
		// The component's own object is switched on so Update runs, while BoxRoot and the extras
		// stay hidden until Waiting ends.
		NGUITools.SetActive( BoxRoot, false );
		
		if( ExtrasRoot != null ) {
			NGUITools.SetActive( ExtrasRoot, false );
		}
	}
	
    public void Activate( bool bActive ) {
        // Shows at once, skipping the spawn delay. This happens only when the manual flag goes
        // from false to true, so repeated Activate(true) calls do not restart the tweens.
        if( bActive == true && m_bManuallyActivated == false ) {
            NGUITools.SetActive( BoxRoot, true );
		
		    if( ExtrasRoot != null ) {
			    NGUITools.SetActive( ExtrasRoot, true );
		    }

            Tween(true);
            m_ePhase = EPhase.Active;
        }

        m_bManuallyActivated = bActive;
    }

	public void Hide( bool bImmediate )
	{
        // An immediate hide resets and disables everything, which sets Finished, so the check
        // below returns straight away.
        if( bImmediate == true ) {
            ResetAndDisable();
        }

		if (m_ePhase == EPhase.Finished) { return; }
		
		// A non-immediate hide is ignored only while still Waiting with a tween running. Otherwise
		// the tweens play backwards, and Update finishes the job once they stop.
		if( m_ePhase != EPhase.Waiting || !IsTweening() || bImmediate )
		{
			m_ePhase = EPhase.Hiding;
			Tween( false );
		}
	}
	
	public void ResetAndDisable()
	{
		// Each tweener is played forward and reset, so it starts from the beginning on the next
		// show.
		foreach( var tweener in m_aTweeners )
		{
			tweener.Play( true );
			tweener.Reset();
		}
		
		if( ExtrasRoot != null ) {
			foreach( var tweener in m_aTweenersExtra )
			{
				tweener.Play( true );
				tweener.Reset();
			}
			NGUITools.SetActive( ExtrasRoot, false );
		}
		
		NGUITools.SetActive( BoxRoot, false );
		m_ePhase = EPhase.Finished;
        m_bManuallyActivated = false;
        NGUITools.SetActive( gameObject, false );
	}

	public void Update()
	{
        EntityManager entityManager = Gameplay.GetInstance().GetEntityManager();
        if (entityManager == null) return;

		switch( m_ePhase )
		{
		case EPhase.Waiting:
			// With an empty tag there is no object to look for, so only manual activation can
			// start the countdown.
			PTShootableGameObject go = ObjectChallengeTag == string.Empty ? null : entityManager.FindTaggedObject( ObjectChallengeTag );
			if( go != null || m_bManuallyActivated == true )
			{
				// The delay counts down only on frames where the trigger holds. For example, a
				// SpawnDelay of 1 needs about one second of frames with the object present.
				if( m_fInitialDelay > 0f ) {
					m_fInitialDelay -= Time.deltaTime;
				}
				else {
					NGUITools.SetActive( BoxRoot, true );
					if( ExtrasRoot != null ) {
						NGUITools.SetActive( ExtrasRoot, true );
					}
                    Tween(true);
					
					m_ePhase = EPhase.Active;
					
                    if( go != null ) {
						UpdatePosition( go.GetCenterPosInWorldCoords() );
					}
				}
			}
			break;
		case EPhase.Active:
			
			PTShootableGameObject goActive = ObjectChallengeTag == string.Empty ? null : entityManager.FindTaggedObject( ObjectChallengeTag );
			// Losing the tagged object hides the box, unless manual activation keeps it up.
			if( goActive == null && m_bManuallyActivated == false )
			{
				m_ePhase = EPhase.Hiding;
				Tween( false );
			}
			else
			{
                if (goActive != null)
                {
                    UpdatePosition(goActive.GetCenterPosInWorldCoords());
                }
				
				// A pending pulse waits until the show tweens stop. It then replays the label
				// tween from its start and plays the label's audio source if there is one.
				if( m_bShouldPulse && !IsTweening() )
				{
					m_bShouldPulse = false;
					if( m_LabelTweener != null ) {
						m_LabelTweener.Play( true );
						m_LabelTweener.Reset();
						m_LabelTweener.Play( true );
						if(Label.audio != null) {
							Label.audio.Play();
						}
					}
				}
			}
			break;
		case EPhase.Hiding:
			// Once every hide tween has stopped, the box resets, turns off and reaches Finished.
			if( !IsTweening() )
			{
				ResetAndDisable();
			}
			break;
		}
		
	}
	
	//--------------------------------------
	//- PROTECTED METHODS -
	//--------------------------------------
	protected void UpdatePosition( Vector3 vWorldPos )
	{
		// The offset is in world units and is added before projection, so the box sits above the
		// object's center.
		vWorldPos.y += WorldYOfs;
		
		Camera cam = Gameplay.GetInstance().GetCamera();
		HUD hud = Gameplay.GetInstance().GetHUD();
		
		if( cam != null && hud != null )
		{
			Vector3 vScreenPos = cam.WorldToScreenPoint( vWorldPos );
			Vector2 vNGUIPos = hud.GetNGUICoords( vScreenPos );
			// The position is truncated to whole numbers, which keeps the box on integer NGUI
			// coordinates.
			BoxRoot.transform.localPosition = new Vector3( (int)vNGUIPos.x, (int)vNGUIPos.y, 0f );
		}
	}
	
	protected void Tween( bool bOn )
	{
		for( int i = 0; i < m_aTweeners.Length; i++ ) {
			m_aTweeners[i].Play( bOn );
		
			if(bOn && m_aTweeners[i] as TweenScale != null) {
				m_aTweeners[i].Skip(); // Hack to avoid issue with TweenScale not having from value set correctly at start
			}
		}
		
		if( ExtrasRoot != null ) {
			for( int i = 0; i < m_aTweenersExtra.Length; i++ ) {
				m_aTweenersExtra[i].Play( bOn );
			}
		}
	}
	
	protected bool IsTweening()
	{
		// An enabled tweener counts as still running, since NGUI tweeners disable themselves when
		// they finish.
		for( int i = 0; i < m_aTweeners.Length; i++ ) {
			if(m_aTweeners[i].enabled) {
				return true;
			}
		}
		
		if( ExtrasRoot != null ) {
			for( int i = 0; i < m_aTweenersExtra.Length; i++ ) {
				if(m_aTweenersExtra[i].enabled) {
					return true;
				}
			}
		}
		return false;
	}

    public bool IsFinished()
    {
        return m_ePhase == EPhase.Finished;
    }

    public bool IsActive()
    {
        return m_ePhase == EPhase.Active;
    }

    public bool IsInactive()
    {
        return m_ePhase == EPhase.Waiting;
    }

	public void SetMessage( string strTextID )
	{
		if( Label != null ) {
			string strText = Text.Get(strTextID);
			// Pulses only when the translated text actually changes, so repeated calls with the
			// same ID stay quiet.
			if( Label.text != strText ) {
				Label.text = strText;
				m_bShouldPulse = true;
			}
		}
	}
	
	public void Pulse()
	{
		m_bShouldPulse = true;
	}
}
