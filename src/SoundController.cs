/*
 * Plays sounds by taking an AudioSpawn object from a pool of 50 registered at Awake, placing it
 * and starting its clip, and limits each clip so it cannot restart within minSoundCD seconds.
 * Master volume is the global AudioListener volume, set from the save at Initialize.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SoundController : MonoBehaviour 
{
    // Fields
    public static SoundController me;
    public GameObject audioSpawnPrefab;
    public ObjectPooler objectPooler;
    /// <summary>
    /// The last time each clip was allowed to play, keyed by clip.
    /// </summary>
    private Dictionary<AudioClip, float> playTimes;
    public AudioClip clickSound;
    public float minSoundCD = 0.75f;
    /// <summary>
    /// Stays -1 until Awake registers the prefab; from then on PlaySound takes pooled objects
    /// instead of instantiating.
    /// </summary>
    private int poolIndex = -1;

    // Methods
    //
    // Public Methods
    //
    public void Initialize(PlayerSave ps)
    {
        SetMasterVolume(ps.masterVolume);
    }

    public void SetMasterVolume(float f)
    {
        AudioListener.volume = f;
    }

    public float GetMasterVolume()
    {
        return AudioListener.volume;
    }

    public void PlaySound(AudioClip clip, float volume, float pitch = 1f, float randomize = 0f, bool loop = false)
    {
        // Without a position, the sound plays at the player's position.
        this.PlaySound(PlayerMovement.me.transform.position, clip, volume, pitch, randomize, loop);
    }

    public void PlaySound(Vector3 pos, AudioClip clip, float volume, float pitch = 1f, float randomize = 0f, bool loop = false)
    {
        if (!clip || !CanPlaySound(clip))
        {
            return;
        }
        GameObject audioObject = null;
        // Objects made here have no pooler, so AudioSpawn destroys them after playback.
        if (poolIndex < 0)
        {
            audioObject = Instantiate(audioSpawnPrefab, pos, Quaternion.identity);
        }
        else
        {
            audioObject = objectPooler.GetPooledObject(poolIndex);
            audioObject.transform.position = pos;
        }
        if (LevelController.me != null)
        {
            audioObject.transform.SetParent(LevelController.me.transform);
        }
        var audioSpawn = audioObject.GetComponent<AudioSpawn>();
        if (!audioSpawn)
        {
            return;
        }
        audioSpawn.Initialize(clip, volume, pitch, randomize, loop);
    }

    public void PlayClickSound()
    {
        if (!clickSound)
        {
            return;
        }
        PlaySound(Camera.main.transform.position, clickSound, 0.05f, 1f, 0f, false);
    }

    //
    // Private Methods
    //
    private void Awake()
    {
        // Only the first instance sets up the timing table and registers the pool.
        if (!me)
        {
            me = this;
            playTimes = new Dictionary<AudioClip, float>();
            poolIndex = objectPooler.AddPooledObject(audioSpawnPrefab, 50);
        }
    }

    private bool CanPlaySound(AudioClip clip)
    {
        if (!playTimes.ContainsKey(clip))
        {
            playTimes[clip] = Time.time;
            return true;
        }
        // The test is strict: with minSoundCD 0.75, a clip played at 10.0 is refused until
        // Time.time passes 10.75, and refused calls leave the stored time unchanged.
        bool canPlay = Time.time > playTimes[clip] + minSoundCD;
        if (canPlay)
        {
            playTimes[clip] = Time.time;
        }
        return canPlay;
    }
}
