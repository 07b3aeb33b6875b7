using System;
using UnityEngine;

/// <summary>
/// Music plays on the first AudioSource and a heartbeat on the second. Volume and mute state are
/// static.
/// </summary>
public class ThemeTune : MonoBehaviour
{
    private static string s_LogPrefix = "ThemeTune";

    public AudioClip[] m_Tunes = null;  // Array of theme tunes that we can play
    /// <summary>
    /// Parallel to m_Tunes: the name at index i selects the clip at i.
    /// </summary>
    public string[] m_TuneNames;  // names of the music tracks

    AudioSource m_AudioSourceThemeTune = null; // Audio source to play theme tune on
    AudioSource m_AudioSourceHeartbeat = null; // Audio source to play the heartbeat on
    public bool PlayInEditor = true;

    static ThemeTune s_Instance = null;

	private static float s_fMusicVolume = 0.5f;
    //used when tune is fading as the audio source volume cant be changed by the fade.
    public static float m_fFadeMusicVolume = 0.0f;

	/// <summary>
	/// Restored by UnMute. Unmuting without a prior mute restores the 0.5 default.
	/// </summary>
	private static float s_fSavedMusicVolume = s_fMusicVolume;
    private static bool s_bMuted = false;
	
	public static void Log(string strString = "")
	{
		Debug.Log(strString);
	}

    void Awake()
    {
        s_Instance = this;
        // The AudioSource order on the object defines the roles: index 0 is music, index 1 is
        // heartbeat.
        AudioSource[] asources = GetComponents<AudioSource>();
        DebugUtil.Assert(asources.Length >= 2, "Expected at least two audiosources on this object!");
        m_AudioSourceThemeTune = (AudioSource)asources[0];
        m_AudioSourceHeartbeat = (AudioSource)asources[1];

        // Music volume is controlled separately from the listener volume
        m_AudioSourceThemeTune.ignoreListenerVolume = true;
        // normal volume for our sensitive heartbeat
        m_AudioSourceHeartbeat.ignoreListenerVolume = true;
    }

    // Play a track
    public static void Play(string strTrackName)
    {
        Log(strTrackName);
        if (s_Instance == null)
            return; // happens if no Musics object is in the scene

        // An unknown name stops the current music instead of leaving it playing.
        UnityEngine.AudioClip newMusicToPlay = FindTrackByName(strTrackName);
        if (newMusicToPlay == null)
        {
            s_Instance.m_AudioSourceThemeTune.Stop();
            Log("Couldn't find track '" + strTrackName + "'");
            return;
        }

        // During the montage things can get a bit confused, so will check to see if
        // the music is already set to what we want to play, and if so will not reset the music
        if (newMusicToPlay != s_Instance.m_AudioSourceThemeTune.clip || s_Instance.m_AudioSourceThemeTune.isPlaying == false)
        {
            if (s_Instance.m_AudioSourceThemeTune.isPlaying )
            {
                s_Instance.m_AudioSourceThemeTune.Stop();
            }
            s_Instance.m_AudioSourceThemeTune.clip = newMusicToPlay;
            // Resets pitch and volume that SetEnergyDrinkFX may have changed.
            s_Instance.m_AudioSourceThemeTune.pitch = 1.0f;
            s_Instance.m_AudioSourceThemeTune.volume = s_fMusicVolume;
            s_Instance.m_AudioSourceThemeTune.Play();
        }
    }

	public static void SetEnergyDrinkFX(float fAmount)
	{
		// Assumes an instance exists. Lerp clamps fAmount to [0,1]; at 0.5 the pitch is 0.75 and
		// the volume is 0.675 × music volume. Heartbeat volume takes fAmount directly.
		s_Instance.m_AudioSourceThemeTune.pitch = Mathf.Lerp(1.0f, 0.5f, fAmount);
		s_Instance.m_AudioSourceThemeTune.volume = Mathf.Lerp(1.0f, 0.35f, fAmount) * s_fMusicVolume;

		if (fAmount <= 0.0f)
		{
			if(s_Instance.m_AudioSourceHeartbeat.isPlaying)
				s_Instance.m_AudioSourceHeartbeat.Stop();
		}
		else
		{
			if(s_Instance.m_AudioSourceHeartbeat.isPlaying == false)
				s_Instance.m_AudioSourceHeartbeat.Play();
			s_Instance.m_AudioSourceHeartbeat.volume = fAmount;
		}
		
	}

    // Pause/Stop music
    public static void Pause()
    {
        s_Instance.m_AudioSourceThemeTune.Stop();
    }

    public static void Fade(float fEnd)
    {
        if (!s_bMuted)
        {
            // With t = 1, Lerp returns fEnd, so the volume becomes fEnd × music volume. That
            // product is stored as the fade volume. Skipped while muted.
            s_Instance.m_AudioSourceThemeTune.volume = Mathf.Lerp(m_fFadeMusicVolume, fEnd, 1.0f) * s_fMusicVolume;
            m_fFadeMusicVolume = s_Instance.m_AudioSourceThemeTune.volume;
        }
    }
	
    // Find track using its name
    public static AudioClip FindTrackByName(string strName)
    {
        for (int i = 0; i < s_Instance.m_TuneNames.Length; i++)
        {
            // The first matching name wins. A name whose index has no clip counts as not found.
            if (s_Instance.m_TuneNames[i] == strName && i < s_Instance.m_Tunes.Length)
            {
                return s_Instance.m_Tunes[i];
            }
        }

        return null;
    }

	public static void Mute()
    {
		if (ThemeTune.s_Instance)
		{
			// Repeated mutes keep the original level instead of saving 0.
			if (!s_bMuted)
				s_fSavedMusicVolume = s_fMusicVolume;
			SetVolume(0.0f);
            s_bMuted = true;
		}
	}

	public static void UnMute()
    {
		if (s_Instance)
		{
			SetVolume(s_fSavedMusicVolume);
            s_bMuted = false;
        }
    }

	/// <summary>
	/// Applies to the playing source immediately and leaves the mute flag unchanged.
	/// </summary>
	public static void SetVolume(float level)
    {
        if (s_Instance)
        {
            ThemeTune.s_fMusicVolume = level;
            s_Instance.m_AudioSourceThemeTune.volume = s_fMusicVolume;
        }
    }

    public static bool Muted()
    {
        return (s_bMuted);
    }
}
