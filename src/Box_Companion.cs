/*
 * Companion box with a 2D rigidbody. It shows a short highlight when something collides with it.
 * Once caught, it is frozen and moved in two timed steps onto the catching object. GetCaught sets
 * up the animation state, and Update runs MakeCatching each frame until both steps finish. Reset
 * returns it to its start position, rotation and recorded constraints.
 */
using UnityEngine;

public class Box_Companion : MonoBehaviour {
	private Rigidbody2D rig;
	private RigidbodyConstraints2D initialConstraints;

	public bool isFrozen { get; private set; }
	public bool isCaught { get; private set; }

	public GameObject activeBox;
	public GameObject passiveBox;
	private Vector3 startPosition;


	private bool doCatching = false;
	private float catchStartTime;
	private int catchStep;
	private Vector3 catchStartPos;
	private Vector3 catchEndPos;

	private Quaternion catchStartRot;
	private Quaternion catchEndRot;
	
	private void Awake() {
		this.rig = this.GetComponent<Rigidbody2D>();
		this.initialConstraints = this.rig.constraints;

		this.isCaught = false;

		this.startPosition = this.transform.position;

		// Forced so the constraints are set to None even though isFrozen already starts false. The
		// constraints recorded above are restored only by Reset.
		this.ToggleFrozen(false, true);
		this.activeBox.SetActive(false);
	}

    private void ToggleFrozen(bool _frozen, bool force = false) {
		if (_frozen == this.isFrozen
			&& !force
			) {
            return;
        }
		this.isFrozen = _frozen;

		if (this.isFrozen) {
			this.rig.constraints = RigidbodyConstraints2D.FreezeAll;
		} else {
			this.rig.constraints = RigidbodyConstraints2D.None;
		}
	}

	public void Reset() {
		this.transform.position = this.startPosition;
		this.rig.velocity = Vector2.zero;
		this.rig.transform.rotation = Quaternion.identity;
		this.rig.constraints = this.initialConstraints;
	}

	public void GetCaught(GameObject other) {
		this.ToggleFrozen(true);
		this.isCaught = true;

		this.doCatching = true;
		this.catchStep = 0;
		this.catchStartTime = Time.time;
		this.catchStartPos = this.transform.position;
		// The target is one unit above the catcher. Step 0 aims half a unit higher, then step 1
		// settles down onto this point.
		this.catchEndPos = other.transform.position + Vector3.up;
		this.catchStartRot = this.transform.rotation;
		this.catchEndRot = other.transform.rotation;
	}
	private const float CATCH_SPEED = 1;
	private void MakeCatching() {
		if (this.catchStep == 0) {
			float elapsed = Time.time - this.catchStartTime;
			// With CATCH_SPEED at 1, progress equals elapsed seconds. Lerp clamps it to 1, so a
			// late frame ends exactly on the target; for example, 1.02 s gives the end position.
			float progress = elapsed / CATCH_SPEED;

			Vector3 pos = Vector3.Lerp(this.catchStartPos, this.catchEndPos + Vector3.up * 0.5f, progress);
			this.transform.position = pos;
			
			Quaternion rot = Quaternion.Lerp(this.catchStartRot, this.catchEndRot, progress);								
			this.transform.rotation = rot;


			if (progress >= 1 ) {
				this.catchStep++;
				this.catchStartTime = Time.time;
			}
		} else {
			float elapsed = Time.time - this.catchStartTime;
			float progress = elapsed / CATCH_SPEED;

			Vector3 pos = Vector3.Lerp(this.catchEndPos + Vector3.up * 0.5f, this.catchEndPos, progress);
			this.transform.position = pos;

			if (progress >= 1) {
				this.doCatching = false;
			}
		}
	}

	private bool effectActive = false;
	public void OnCollisionEnter2D(Collision2D c) {
		if (this.effectActive
			|| this.isCaught
			) {
			return;
		}
		this.effectActive = true;

		this.activeBox.SetActive(true);
		// The highlight stays for 0.75 seconds. Until TogglePassive runs, effectActive keeps new
		// collisions from restarting it.
		this.Invoke("TogglePassive", 0.75f);
	}
	private void TogglePassive() {
		this.activeBox.SetActive(false);
		this.effectActive = false;
	}

	private void Update() {
		if (this.doCatching) {
			this.MakeCatching();
		}
	}
}
