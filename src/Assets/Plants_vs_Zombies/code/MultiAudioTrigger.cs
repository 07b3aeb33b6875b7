using UnityEngine;

public class MultiAudioTrigger : MonoBehaviour
{
    public AudioClip[] clips;
    public bool testAnimation;        // Developer can play the animation manually using this flag

    private AudioSource audioSource;

    private bool playing;             // To allow control of animations only if not played by development flag

    void Start()
    {
        audioSource = gameObject.GetComponent<AudioSource>();
        if (audioSource == null)
        {
            // Added when absent so TriggerAudio always has a source to play through.
            audioSource = gameObject.AddComponent<AudioSource>();
        }
    }

    void Update()
    {
        // The playing flag makes Play and Stop fire once per toggle of testAnimation, not every
        // frame.
        if (testAnimation && !playing && animation != null)
        {
            GetComponent<Animation>().Play();
            playing = true;
        }

        if ( !testAnimation && playing && animation != null)
        {
            GetComponent<Animation>().Stop();
            playing = false;
        }
    }

    /// <summary>
    /// Indexes at or past the clip count are ignored. Otherwise the new clip replaces whatever the
    /// source was playing.
    /// </summary>
    void TriggerAudio(int which)
    {
        if (which < clips.Length)
        {
            audioSource.clip = clips[which];
            audioSource.Play();
        }
    }

    public AudioSource GetAudioSource()
    {
        return audioSource;
    }
}
