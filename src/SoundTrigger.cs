/*
 * Plays the AudioSource on this object whenever a collider tagged duck enters its trigger; nothing
 * plays without an AudioSource.
 */
using UnityEngine;

public class SoundTrigger : MonoBehaviour
{
    AudioSource audioSource;
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("duck") && audioSource)
            audioSource.Play();
    }
}
