/*
 * Plays one zombie's sound effects through an AudioSource on its own GameObject, adding one in
 * Awake() if none is there. Awake() builds a table of clip and volume pairs in ESound order, and
 * Play() looks a sound up by the enum's int value, so the table and the enum must stay in the same
 * order. The idle groan is throttled by a per-zombie timer that OnEnable() randomises and each
 * played groan pushes forward.
 */
using UnityEngine;

// The sounds of one zombie, played from its own AudioSource so that they come from where it stands.
// The owning PTShootableWaypointedCharacter asks for them through PlaySound().

public class PTZombieSoundManager : MonoBehaviour
{
    public enum ESound
    {
        Zombie_Idle,
        Zombie_Hit,
        Zombie_Death,
        Zombie_Knockback,
        Zombie_Bite,
        Zombie_Swipe,
        Zombie_Burst,
        Zombie_Rise,
        Zombie_WakeUp,
        Zombie_Jump,
        Zombie_Headgrow,
        Zombie_Headpop,
        Zombie_ProjectileLoad,
        Zombie_ProjectileOut,

        /// <summary>
        /// A count, not a sound: the table has no entry for it, so it must not be passed to Play().
        /// </summary>
        NUM_SOUNDS
    }

    public AudioClip m_Idle;
    public AudioClip m_Hit;
    public AudioClip m_Death;
    public AudioClip m_Knockback;
    public AudioClip m_Bite;
    public AudioClip m_Swipe;
    public AudioClip m_Burst;
    public AudioClip m_Rise;
    public AudioClip m_WakeUp;
    public AudioClip m_Jump;
    public AudioClip m_Headgrow;
    public AudioClip m_Headpop;
    public AudioClip m_ProjectileLoad;
    public AudioClip m_ProjectileOut;

    // The idle groan is asked for every frame while walking: it sounds at random intervals
    public float m_fMinIdleInterval = 4.0f;
    public float m_fMaxIdleInterval = 9.0f;

    AudioSource m_AudioSource;

    SoundManagerSound[] m_aSounds;

    /// <summary>
    /// Until Time.time reaches this, Play(Zombie_Idle) does nothing.
    /// </summary>
    float m_fNextIdleTime;


    public void Awake()
    {
        m_AudioSource = GetComponent<AudioSource>();
        if (m_AudioSource == null)
        {
            m_AudioSource = gameObject.AddComponent<AudioSource>();
        }

        // Idle plays at 0.6 volume, every other sound at full volume.
        m_aSounds = new SoundManagerSound[]
        {
            new SoundManagerSound( m_Idle, 0.6f ),
            new SoundManagerSound( m_Hit, 1.0f ),
            new SoundManagerSound( m_Death, 1.0f ),
            new SoundManagerSound( m_Knockback, 1.0f ),
            new SoundManagerSound( m_Bite, 1.0f ),
            new SoundManagerSound( m_Swipe, 1.0f ),
            new SoundManagerSound( m_Burst, 1.0f ),
            new SoundManagerSound( m_Rise, 1.0f ),
            new SoundManagerSound( m_WakeUp, 1.0f ),
            new SoundManagerSound( m_Jump, 1.0f ),
            new SoundManagerSound( m_Headgrow, 1.0f ),
            new SoundManagerSound( m_Headpop, 1.0f ),
            new SoundManagerSound( m_ProjectileLoad, 1.0f ),
            new SoundManagerSound( m_ProjectileOut, 1.0f )
        };
    }

    public void OnEnable()
    {
        // Spread the first groans of a crowd spawned together
        m_fNextIdleTime = Time.time + Random.Range(0.0f, m_fMaxIdleInterval);
    }

    public void Play(ESound eSound)
    {
        if (eSound == ESound.Zombie_Idle)
        {
            if (Time.time < m_fNextIdleTime)
            {
                return;
            }
            // Example: with intervals of 4 and 9 s, a groan at t = 10 blocks the next one until
            // somewhere between 14 and 19.
            m_fNextIdleTime = Time.time + Random.Range(m_fMinIdleInterval, m_fMaxIdleInterval);
        }

        SoundManagerSound xSound = m_aSounds[(int)eSound];

        // Unassigned clips are skipped without any warning.
        if (xSound.m_audioClip != null)
        {
            // PlayOneShot lets sounds overlap instead of cutting each other off.
            m_AudioSource.PlayOneShot(xSound.m_audioClip, xSound.m_fVolume);
        }
    }
}
