/*
 * Bobs a pickup up and down. When a living player touches it, it adds itself to the player's
 * collectables, records its save flag and destroys itself. At level initialization it registers
 * with LevelController and removes itself if its save flag is already held.
 */
using UnityEngine;
using System.Collections.Generic;

public class Collectable : MonoBehaviour
{
	public CollectableType collectableType;
	public SaveType saveType;
	public int n = 1;
	float w;
	Vector3 basePos;
	public List<GameObject> models;
	bool usePotato;

	void Awake(){
		if (collectableType == CollectableType.None) {
			Destroy (this.gameObject);
			return;
		}
		basePos = this.transform.localPosition;
		// With w = PI/2, the bob in Update has a period of 4 seconds and an amplitude of 0.1
		// units.
		w = Mathf.PI / 2;
	}

	void Start () {
		// The call is forced so the models are set even when potato mode matches the default false
		// state.
		TogglePotato(SV.potatoMode, true);
	}

	void Initialize(){
		bool destructOrb = saveType != SaveType.None && PlayerSaveHandler.me.Has(saveType, SceneType.None);
		LevelController.me.RegisterCollectable(destructOrb);
		if (destructOrb == true) {
			Destroy(this.gameObject);
			return;
		}
	}

	void Update () {
		this.transform.localPosition = basePos + Vector3.up * 0.1f * Mathf.Sin (w * Time.time);
	}

	public void Collect(){
		PlayerCollectables.me.PickUpEffect();
		PlayerCollectables.me.AddCollectable (collectableType, n, true);
		if (saveType != SaveType.None) {
			PlayerSaveHandler.me.Add (saveType, true);
		}
		LevelController.me.CollectCollectable ();
		Destroy (this.gameObject);
	}

	void OnTriggerEnter2D(Collider2D c){
		if (c.isTrigger){return;}
		if(c.gameObject != PlayerMovement.me.gameObject){return;}
		if (PlayerCharacter.me.isDead) {return;}
		Collect ();
	}

	void OnEnable () {
		TogglePotato (SV.potatoMode);
		LevelController.OnInitializeLevel += Initialize;
	}

	void TogglePotato(bool _on, bool init = false){
		if (_on == usePotato && init == false) {return;}
		// Expects exactly two models: index 0 for normal mode and index 1 for potato mode.
		if (models.Count != 2) {return;}
		usePotato = _on;
		models [0].SetActive (!usePotato);
		models [1].SetActive (usePotato);
	}

	void OnDisable () {
		LevelController.OnInitializeLevel -= Initialize;
	}
}
