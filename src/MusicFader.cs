/*
 * Keeps every music track playing silently and fades the volume of one track at a time, chosen by
 * MusicType index. StartFading records the target track and fade direction, and Update lerps that
 * track's volume between zero and maxVol until the fade finishes. FadeMusic chains a fade-out and
 * a fade-in, and EnableMusic applies and saves the music setting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MusicFader : MonoBehaviour {
	
	public static MusicFader me;
	/// <summary>
	/// Indexed by (int)MusicType, so the list order must follow the enum.
	/// </summary>
	public List<AudioSource> allSources;
	private float maxVol = 0.025f;
	public bool enableMusic { get; private set; }
	MusicType currentMusicType;
	bool isFading;
	bool fadeOut;
	float currentVol;
	float fadeStartTime;
	float fadeDuration;

	void Awake () {
		if(me != null){return;}
		me = this;
		foreach (AudioSource src in allSources) {
			src.volume = 0;
			// All tracks start at volume 0 and keep playing, so switching music only changes
			// volumes.
			src.Play();
		}
		currentVol = maxVol;
	}
	
	public void Initialize(PlayerSave playerSave){
		EnableMusic(playerSave.enableMusic);
	}
	
	public void FadeMusic(MusicType startType, MusicType endType, bool force = true, float duration = 1f, float pauseDuration = 0f){
		StartCoroutine(RunFadeMusic (startType, endType, force, duration, pauseDuration));
	}

	IEnumerator RunFadeMusic(MusicType startType, MusicType endType, bool force = true, float duration = 1f, float pauseDuration = 0f){
		// Both fades are forced. The second one retargets currentMusicType, which leaves the first
		// track at whatever volume its fade reached.
		me.StartFading (true, duration, true, startType);
		yield return new WaitForSeconds(duration);
		yield return new WaitForSeconds(pauseDuration);
		me.StartFading (false, duration, true, endType);
	}

	public float StartFading (bool _fadeOut, float _duration = 1f, bool force = false, MusicType mt = MusicType.NoMusic) {
		// This is set before the early returns, so even an ignored call changes which track Update
		// and EnableMusic act on.
		currentMusicType = mt;
		if(isFading == false && fadeOut == _fadeOut && force == false){return 0;}
		if(isFading == true && fadeOut == _fadeOut && _duration == fadeDuration && force == false){return 0;}

		fadeOut = _fadeOut;
		if (_duration == 0) {
			isFading = false;
			currentVol = fadeOut == true ? 0 : maxVol;
			allSources[(int)mt].volume = currentVol;
			return 0;
		}
		isFading = true;
		fadeStartTime = Time.time;
		fadeDuration = _duration;

		return fadeDuration;
	}

	public void SetVolume(float volume){
		currentVol = volume;
	}

	void Update () {
		if (isFading == false){return;}
		if(enableMusic == false){return;}
		// Mathf.Lerp clamps tick; for example, halfway through a fade-in the volume is 0.0125.
		float tick = (Time.time - fadeStartTime) / fadeDuration;
		if (fadeOut == false) {
			currentVol = Mathf.Lerp (0, maxVol, tick);
		} else {
			currentVol = Mathf.Lerp (maxVol, 0, tick);
		}
		allSources[(int)currentMusicType].volume = currentVol;
		if (tick >= 1) {isFading = false;}
	}
	
	public void EnableMusic(bool enable = true){
		enableMusic = enable;
		float vol = enable ? maxVol : 0;
		allSources[(int)currentMusicType].volume = vol;
		PlayerSaveHandler.me.ToggleMusic(enable);
		PlayerSaveHandler.me.SaveGame();
	}
	void ToggleMusic(){
		EnableMusic (PlayerSaveHandler.me.playerSave.enableMusic);
	}
	void OnEnable () {
		LevelController.OnInitializeLevel += ToggleMusic;
	}
	
	void OnDisable () {
		LevelController.OnInitializeLevel -= ToggleMusic;
	}
}
