/*
 * One-way barrier: the player entering the trigger from below swaps the blocking object for the
 * open one, and leaving the trigger swaps them back.
 */
using UnityEngine;

public class Box_Durchlaessig : MonoBehaviour {

	public GameObject blockingGO;
	public GameObject openGO;

	private bool isLetThrough;

	private void Awake() {
		this.ToggleLetThrough(false, true);
	}

	private void OnTriggerEnter2D(Collider2D coll) {
		if (coll.gameObject != PlayerMovement.me.gameObject) {
			return;
		}

		// only let through from below
		if (Vector3.Dot((PlayerMovement.me.transform.position - this.transform.position), this.transform.up) > 0) {
			return;
		}

		if (!this.isLetThrough) {
			this.ToggleLetThrough(true);
		}
	}
	private void OnTriggerExit2D(Collider2D coll) {
		if (coll.gameObject != PlayerMovement.me.gameObject) {
			return;
		}
		
		this.ToggleLetThrough(false);
	}

	private void ToggleLetThrough(bool _letThrough, bool force = false) {
		if (_letThrough == this.isLetThrough
			&& !force
			) {
			return;
		}
		this.isLetThrough = _letThrough;
		
		this.blockingGO.SetActive(!_letThrough);
		this.openGO.SetActive(_letThrough);
    }
}
