/*
 * Plays one-shot sound effects chosen by an enum and keeps the mute state for music and effects.
 * Awake builds a clip array whose order is the enum's order, and static Play sends requests
 * through the singleton to the third AudioSource. Music muting is passed to ThemeTune, and effects
 * are muted by setting the global listener volume to 0 while keeping the previous value. Static
 * flags hold the desired mute states: Save and Load persist them through GameData, and
 * loadVolumeValues applies them.
 */
using UnityEngine;

class SoundManagerSound
{
    public AudioClip m_audioClip;
    public float m_fVolume;

    // Constructor
    public SoundManagerSound(AudioClip ac, float fVolume)
    {
        m_audioClip = ac;
        m_fVolume = fVolume;
    }
}

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Each value is used as an integer index into m_aSounds, so its position must match the order
    /// of entries built in Awake.
    /// </summary>
    public enum ESound
    {
        Player_Hit,
        Player_Hit_Splat,
        Player_Dead,

        UI_Pause,
        Combo_Award1,
        Combo_Award2,
        Combo_Award3,

        Melee_Swing,
        Melee_Hit,

        KillCam_Whoosh,

        // FE sound FX
        UI_Navigate,
        UI_Back,
        UI_SpendCash,
        UI_SpendGold,
        UI_DeliveryNotif,
        UI_Button_PurchaseError,
        UI_Button_PurchaseError_Cash,

        NUM_SOUNDS
    }

	protected static float m_fEffectsVolume = 1.0f;
	/// <summary>
	/// Volume restored on unmute; keeps the starting 1.0 until a mute stores a new value.
	/// </summary>
	protected static float m_fSavedEffectsVolume = m_fEffectsVolume;
    /// <summary>
    /// Live effects mute state, as reported by SoundEffectsMuted.
    /// </summary>
    protected static bool s_bMuted = false;
	/// <summary>
	/// Desired states saved and loaded, applied by loadVolumeValues; they can differ from the live
	/// state until applied.
	/// </summary>
	protected static bool s_bTuneMuted = false;
	protected static bool s_bEffectsMuted = false;
	
    public AudioClip m_PlayerHit;
    public AudioClip m_PlayerHitSplat;
    public AudioClip m_PlayerDead;

    public AudioClip m_UI_Pause;
    public AudioClip m_AwardCombo1;
    public AudioClip m_AwardCombo2;
    public AudioClip m_AwardCombo3;

    public AudioClip m_MeleeSwing;
    public AudioClip m_MeleeHit;

    public AudioClip m_KillCamWhoosh;

    // FE sound FX
    public AudioClip m_FENavigate;
    public AudioClip m_FEBack;
    public AudioClip m_FESpendCash;
    public AudioClip m_FESpendGold;
    public AudioClip m_FEDelivSound;

    /// <summary>
    /// The third AudioSource on this object, picked in Start.
    /// </summary>
    AudioSource effects;

    SoundManagerSound[] m_aSounds;

	/// <summary>
	/// Set in Awake, so the last instance to wake becomes the target of every static call.
	/// </summary>
	static SoundManager s_Instance = null;
	
	
    public void Awake()
    {
        s_Instance = this;

        m_aSounds = new SoundManagerSound[]
        {
            new SoundManagerSound( m_PlayerHit, 1.0f ), 
            new SoundManagerSound( m_PlayerHitSplat, 1.0f ), 
            new SoundManagerSound( m_PlayerDead, 1.0f ), 

            new SoundManagerSound( m_UI_Pause, 1.0f ), 
            new SoundManagerSound( m_AwardCombo1, 1.0f ), 
            new SoundManagerSound( m_AwardCombo2, 1.0f ), 
            new SoundManagerSound( m_AwardCombo3, 1.0f ), 

            new SoundManagerSound( m_MeleeSwing, 1.0f ), 
            new SoundManagerSound( m_MeleeHit, 1.0f ), 

            new SoundManagerSound( m_KillCamWhoosh, 1.0f ), 

            new SoundManagerSound( m_FENavigate, 1.0f ),  
            new SoundManagerSound( m_FEBack, 1.0f ),  
            new SoundManagerSound( m_FESpendCash, 1.0f ),  
            new SoundManagerSound( m_FESpendGold, 1.0f ),  
            new SoundManagerSound( m_FEDelivSound, 1.0f )
        };
    }

    // Use this for initialization
    public void Start()
    {        
        loadVolumeValues();

        AudioSource[] asources = GetComponents<AudioSource>();
        DebugUtil.Assert(asources.Length >= 3, "Expected three audiosources on this object!");
        // Index 2 is used for effects.
        effects = (AudioSource)asources[2];
    }

    public static void Play(ESound eSound)
    {
        // Without an instance the request is silently dropped.
        if (s_Instance)
        {
            s_Instance.Play2D(eSound);
        }
    }

    public void Play2D(ESound eSound)
    {
        SoundManagerSound xSound = m_aSounds[(int)eSound];

        if (xSound.m_audioClip != null)
        {
            // PlayOneShot lets several effects overlap on the one source.
            effects.PlayOneShot(xSound.m_audioClip);
        }
    }
    
	public static void MuteTune()
    {
		// Public variants copy the live state into the flags afterwards; loadVolumeValues uses the
		// private ones so applying the tune flag does not overwrite the still-unapplied effects
		// flag with the old live state.
		MuteTune_();
        SaveVolumeValues();
	}

	private static void MuteTune_()
    {
		ThemeTune.Mute();
	}

	public static void UnMuteTune()
    {
		UnMuteTune_();
        SaveVolumeValues();
    }

	private static void UnMuteTune_()
    {
		ThemeTune.UnMute();
	}

	public static void setTuneVolume(float newVolume)
    {
		// Changes the volume without touching the mute state.
		ThemeTune.SetVolume(newVolume);
	}

	public static bool TuneMuted()
    {
        return (ThemeTune.Muted());
	}

    public static void MuteSoundEffects()
    {
        MuteSoundEffects_();
        SaveVolumeValues();
    }

    private static void MuteSoundEffects_()
    {
		if (s_Instance)
		{
            // Saved so unmuting can restore the level in use before the mute.
            m_fSavedEffectsVolume = m_fEffectsVolume;
            SetSoundEffectsVolume(0.0f);
            s_bMuted = true;
		}
    }

    public static void UnMuteSoundEffects()
    {
        UnMuteSoundEffects_();
        SaveVolumeValues();
    }

    private static void UnMuteSoundEffects_()
    {
		if (s_Instance)
		{
			SetSoundEffectsVolume(m_fSavedEffectsVolume);
            s_bMuted = false;
        }
    }

    public static void SetSoundEffectsVolume(float newVolume)
    {
		if (s_Instance)
		{
			m_fEffectsVolume = newVolume;
			// The listener volume scales every source; the ThemeTune sources set
			// ignoreListenerVolume, so music and heartbeat are unaffected.
			AudioListener.volume = m_fEffectsVolume;
    	}
 	}

	public static bool SoundEffectsMuted()
    {
        return (s_bMuted);
	}

    public void loadVolumeValues()
    {
        if (s_bTuneMuted)
        {
            MuteTune_();
        }
        else
        {
            // The unmute branch also sets the volume again, to the saved value.
            UnMuteTune_();
        }
        
        if (s_bEffectsMuted)
        {
            MuteSoundEffects_();
        }
        else
        {
            UnMuteSoundEffects_();
        }
    }
	
	private static void SaveVolumeValues()
    {
		s_bTuneMuted = TuneMuted();
		s_bEffectsMuted = SoundEffectsMuted();
	}

    public static void Save()
    {
        // Writes the live states, not the static flags.
        GameData.SaveBool("TuneMuted", TuneMuted());
        GameData.SaveBool("EffectsMuted", SoundEffectsMuted());
    }

    public static void Load()
    {
        s_bTuneMuted = GameData.LoadBool("TuneMuted", false);
        s_bEffectsMuted = GameData.LoadBool("EffectsMuted", false);
        Debug.Log("Current Value of Musci and Sound:" + s_bTuneMuted + "," + s_bEffectsMuted);
        
        // On android load from the device properties as settings may have been
        // transfered from another game.
        try
        {
            // -1 means no device value; 1 unmutes both music and effects, and any other value
            // mutes both.
            int val = AndroidInterface.Instance.isMusicOn();
            Debug.Log("Music status form android:"+val);
            if(val!=-1){
            	s_bTuneMuted = (val==1?false:true);
            	s_bEffectsMuted = (val==1?false:true);
            }
		}
		catch (UnityException ex)
		{
		    Debug.Log("Get Music Status form android error! " + ex.ToString());
		}

        // With no instance yet, the flags wait until Start applies them.
        if (s_Instance != null)
        {
            s_Instance.loadVolumeValues();
        }
    }
}
