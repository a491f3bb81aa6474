/*
 * A non-trigger Player-tagged collider entering plays the enter sound and opens the building UI
 * for this building.
 */
using UnityEngine;

public class Building : MonoBehaviour {
	public AudioClip sound_Enter;
	public float sound_Enter_volume = 0.25f;
	void OnTriggerEnter2D(Collider2D c) {
		if (c.isTrigger){ return; }
		if(c.CompareTag("Player")){
			SoundController.me.PlaySound(sound_Enter, sound_Enter_volume);
			UI_Building.me.SpawnUI(true, this);
		}
	}
}
