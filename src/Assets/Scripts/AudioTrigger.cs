using UnityEngine;

// Audio Trigger
public class AudioTrigger : MonoBehaviour {

  // Use this for initialization
  void Start () {
  }
  
  // Update is called once per frame
  void Update () {
  }

  void OnTriggerEnter(Collider other)
  {
    // Only a collider with exactly this name sets off the sound.
    if(other.name == "[PlayerCamera 'Head']")
    {
      Trigger();
    }
  }

  public void Trigger()
  {
    // trigger sound
    AudioSource audio = GetComponent<AudioSource>();

    // A clip that is already playing is not restarted. With no AudioSource nothing happens.
    if(audio != null && !audio.isPlaying)
    {
      audio.Play();
    }
  }
}
