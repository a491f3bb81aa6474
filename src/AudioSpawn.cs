/*
 * Plays one clip through the object's AudioSource with an optional random pitch offset, then, once
 * playback has stopped, returns the object to its pooler or destroys it if it was never pooled.
 */
using UnityEngine;

public class AudioSpawn : PooledObject
{
    // Fields
    private AudioSource audioSource;

    // Methods
    //
    // Public Methods
    //
    public void Initialize(AudioClip clip, float volume, float pitch, float randomize, bool loop)
    {
        audioSource = GetComponent<AudioSource>();
        audioSource.clip = clip;
        audioSource.volume = volume;
        // Pitch is drawn within plus or minus randomize; e.g. pitch 1 and randomize 0.1 give 0.9
        // to 1.1.
        audioSource.pitch = pitch + Random.Range(-randomize, randomize);
        audioSource.loop = loop;
        audioSource.Play();
    }

    //
    // Private Methods
    //
    private void Update()
    {
        if (audioSource.isPlaying)
        {
            return;
        }
        if (!ReturnToPool())
        {
            Destroy(gameObject);
        }
    }
}
