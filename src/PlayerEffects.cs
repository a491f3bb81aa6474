/*
 * Holds the singleton for visual effects on the player: weapon model, magnet beam, damage-level
 * effects and the death sequence. Damage effects are chosen from a health ratio and also switch
 * the low-life camera overlays through CameraEffects. The magnet beam is aimed from the player
 * toward the aim input, and its end is attached to the target object. The death explosion comes
 * from a pooler slot registered in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PlayerEffects : MonoBehaviour {

	public static PlayerEffects me;
	public GameObject playerWeaponModel;
	public Animator animator;
	public GameObject spotLight;
	public List<GameObject> lowDamageEffects;
	public List<GameObject> highDamageEffects;
	public List<GameObject> veryHighDamageEffects;
	public GameObject playerExplodeEffect;
	public GameObject playerDeathEffect;
	public GameObject magnetStart;
	public GameObject magnetEnd;
	public GameObject magnetEffect;

	public bool magnetIsActive { get; private set; }

	int playerExplodePoolIndex = -1;
	public ObjectPooler objectPooler;

	void Awake () {
		if(me != null){return;}
		me = this;
		magnetEffect.SetActive (false);
		magnetStart.SetActive (false);
		magnetEnd.SetActive (false);
		// Registers the explosion prefab with the pooler and keeps the returned slot index for the
		// death sequence.
		playerExplodePoolIndex = objectPooler.AddPooledObject (playerExplodeEffect, 1);
	}

	public void ToggleLaserWeaponModel(bool show = true){
		playerWeaponModel.SetActive (show);
	}

	public void ToggleMagnetEffect(GameObject boxPos, bool active = true){
		StartCoroutine (ToggleMagnet (boxPos, active));
	}
	IEnumerator ToggleMagnet(GameObject target, bool active){
		PlayerMovement.me.ToggleMagnetActive(active);
		magnetIsActive = active;
		magnetEffect.SetActive (false);
		magnetStart.SetActive (false);
		magnetEnd.SetActive (false);
		// Reparenting back to this object detaches the beam end from any previous target.
		magnetEnd.transform.parent = transform;
		animator.SetBool ("UseMagnet", false);
		// The flag is checked again after this wait, so a deactivation that arrives meanwhile
		// stops the beam from appearing.
		yield return new WaitForSeconds (Time.deltaTime);
		if (magnetIsActive) {
			// The aim inputs are multiplied by the screen size, which treats them as screen
			// fractions, and are then measured from the player's screen position.
			float inx = InputControl.me.GetFloat(ButtonName.Fire_X, false) * Screen.width;
			float iny = InputControl.me.GetFloat(ButtonName.Fire_Y, false) * Screen.height;
			Vector2 playerpos = Camera.main.WorldToScreenPoint (PlayerMovement.me.transform.position);
			Vector2 aimOffset = new Vector2 (inx - playerpos.x, iny - playerpos.y);
			Vector2 aimDir = aimOffset.normalized;
			me.UpdateMagnetEffect (aimDir);
			magnetEnd.transform.position = target.transform.position;
			// Parenting the beam end to the target keeps it on the target as the target moves.
			magnetEnd.transform.parent = target.transform;
			yield return new WaitForSeconds (Time.deltaTime);
			animator.SetBool ("UseMagnet", magnetIsActive);
			magnetEffect.SetActive (magnetIsActive);
			magnetStart.SetActive (magnetIsActive);
			magnetEnd.SetActive (magnetIsActive);
		}
	}

	public void UpdateMagnetEffect(Vector2 dir){
		if ((dir.x < 0 && PlayerMovement.me.facingRight == true)
		    || (dir.x >= 0 && PlayerMovement.me.facingRight == false)) {
			// Flips only when the aim's horizontal sign disagrees with the facing; an x of exactly
			// 0 counts as right.
			PlayerMovement.me.Flip (dir.x >= 0);
		}
		// Aiming straight up (y = 1) gives a MagnetBlend of -1, and straight down gives 1.
		float yOffset = -dir.y;
		animator.SetFloat ("MagnetBlend", yOffset);
	}

	public void UpdateDamageEffects(float ratio){
		animator.SetFloat ("DmgBlend", ratio);
		// Everything is reset first, so raising the ratio hides the effects shown for a lower one.
		foreach (GameObject g in highDamageEffects) {
			g.SetActive (false);
		}
		foreach (GameObject g in lowDamageEffects) {
			g.SetActive (false);
		}
		foreach (GameObject g in veryHighDamageEffects) {
			g.SetActive (false);
		}
		spotLight.SetActive (true);


		CameraEffects.me.ToggleLowLifeEffect (false);
		CameraEffects.me.ToggleLowLifeHarshEffect (false);
		// The thresholds stack. A ratio of 0.3 turns on the high and low effects and the low-life
		// overlay and turns off the spotlight. A ratio of 0.15 adds the very-high effects and the
		// harsh overlay. A ratio of 0.5 shows only the low effects.
		if (ratio <= 0.2f) {
			foreach (GameObject g in veryHighDamageEffects) {
				g.SetActive (true);
			}
			spotLight.SetActive (false);
			CameraEffects.me.ToggleLowLifeHarshEffect (true);
		}
		if (ratio < 0.35f) {
			foreach (GameObject g in highDamageEffects) {
				g.SetActive (true);
			}
			CameraEffects.me.ToggleLowLifeEffect (true);
			spotLight.SetActive (false);
		}
		if (ratio < 0.6f) {
			foreach (GameObject g in lowDamageEffects) {
				g.SetActive (true);
			}
		}
	}

	public void DeathEffect(){
		StartCoroutine (RunDeathEffect ());
	}

	IEnumerator RunDeathEffect(){
		CameraEffects.me.StartGameEffect ();
		CameraEffects.me.TogglePlayerDeathEffect (true);
		playerDeathEffect.SetActive(true);
		PlayerCharacter.me.ShowPlayerModel (false, false);
		yield return new WaitForSeconds (1f);
		// A negative index means there is no pool slot, so a fresh explosion is instantiated.
		if (playerExplodePoolIndex < 0) {
			Instantiate(playerExplodeEffect, transform.position, Quaternion.identity);
		}
		else
		{
			objectPooler.GetPooledObject(playerExplodePoolIndex).transform.position = transform.position;
		}
		playerDeathEffect.SetActive(false);
		yield return new WaitForSeconds (1f);
		CameraEffects.me.TogglePlayerDeathEffect (false);
		CameraEffects.me.StartGameEffect(false);
	}

	// Update is called once per frame
	void Update () {
		
	}

	void OnEnable () {
	}

	void OnDisable () {
	}
}
