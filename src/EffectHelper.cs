/*
 * Plays one or more sounds after a delay, hides chosen models at set times, and then returns
 * itself to its pool or is destroyed once its lifetime ends. Start pads the volume and pitch lists
 * to match the clips, may narrow the clips to one random pick, and stretches the lifetime to cover
 * the longest sound plus the delay. OnEnable restarts the timer only after Start has run, so a
 * reused pooled effect plays the same pick again. Awake chooses between two model variants
 * according to potato mode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EffectHelper : PooledObject
{
    #region Fields -------------------------------------------------------
    public float randomize = 0.1f;
    public float delay;
    public float lifeTime = 3f;
    private float startTime;
    public List<AudioClip> audioClips = new List<AudioClip>();
    public List<float> volumes = new List<float>();
    public List<float> pitches = new List<float>();
    public bool loop;
    public bool playAllSounds;
    public bool destroyBeforeSoundFinished;
    private bool playSound;
    public bool setAsChild;
    public List<GameObject> modelsToHide = new List<GameObject>();
    public List<float> hideTimes = new List<float>();
    private float longestSound;
    private bool isInitialized;
    public List<GameObject> models = new List<GameObject>();
    private bool usePotato;
    #endregion

    #region Methods - Monobehaviors -------------------------------------
    private void Awake()
    {
        TogglePotato(SV.potatoMode, true);
    }

    private void Start()
    {
        // Missing volumes and pitches default to 1, so Update can index them alongside audioClips.
        while (volumes.Count < audioClips.Count)
            volumes.Add(1f);

        while (pitches.Count < audioClips.Count)
            pitches.Add(1f);

        InitializeSound();

        foreach (AudioClip ac in audioClips)
        {
            if (ac == null)
                continue;

            longestSound = Mathf.Max(longestSound, ac.length);
        }

        // Example: clips of 2 s and 4 s with a delay of 0.5 give 4.5, so a lifeTime of 3 becomes
        // 4.5 unless destroyBeforeSoundFinished is set.
        longestSound += delay;
        Reset();

        if (!destroyBeforeSoundFinished)
            lifeTime = Mathf.Max(longestSound, lifeTime);

        isInitialized = true;
    }

    private void OnEnable()
    {
        if (!isInitialized)
            return;

        Reset();
    }

    private void Reset()
    {
        startTime = Time.time;
        playSound = longestSound > 0;

        for (int i = 0; i < modelsToHide.Count; i++)
        {
            modelsToHide[i].SetActive(true);
        }
    }

    private void Update()
    {
        if (playSound)
        {
            if (Time.time > startTime + delay)
            {
                playSound = false;
                for (int i = 0; i < audioClips.Count; i++)
                {
                    SoundController.me.PlaySound(transform.position, audioClips[i], volumes[i], pitches[i], randomize, loop);
                }
            }
        }

        for (int i = 0; i < modelsToHide.Count; i++)
        {
            // hideTimes is read at the same index as modelsToHide, so it needs at least as many
            // entries.
            if (modelsToHide[i].activeSelf && Time.time > startTime + hideTimes[i])
                modelsToHide[i].SetActive(false);
        }

        if (Time.time > startTime + lifeTime)
        {
            // If the pool does not take the object back, it is destroyed instead.
            if (!ReturnToPool())
                Destroy(gameObject);
        }
    }

    private void TogglePotato(bool _on, bool init = false)
    {
        // This only acts when there are exactly two models, with index 0 as the normal model and
        // index 1 as the potato model. The init flag forces the change even when usePotato already
        // matches, which it does on the first call with potato mode off.
        if ((_on == usePotato && !init) || models.Count != 2)
            return;

        usePotato = _on;

        models[0].SetActive(!usePotato);
        models[1].SetActive(usePotato);
    }

    private void InitializeSound()
    {
        if (audioClips.Count == 0)
            return;

        if (!playAllSounds)
        {
            // The upper bound of the int overload is exclusive. The one kept clip takes its volume
            // and pitch into slot 0, and Update ignores the leftover entries because it loops over
            // audioClips.Count. The pick is made once, so pool reuse keeps it.
            int index = Random.Range(0, audioClips.Count);
            AudioClip clip = audioClips[index];
            audioClips.Clear();
            audioClips.Add(clip);
            volumes[0] = volumes[index];
            pitches[0] = pitches[index];
        }
    }
    #endregion
}
