/*
 * Drives a camera's orthographic size and position frame by frame. Update first advances any
 * running zoom by the time since it started. It then either steps a scripted move through
 * MakeMovement or, when no move runs and the position is not fixed, puts the camera on the player
 * plus the offsets. MoveTo and MoveTo_Duration set up a timed lerp from the current position, and
 * MoveToPlayer eases back to the player and clears the offsets on arrival. Named blocks with
 * expiry times let one move refuse others until the blocks are cleared.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraMover : MonoBehaviour
{
	public static CameraMover me;

	public float camZOffset = 20f;

	public bool hasFixedPosition = false;
	private bool isMoving = false;
	private bool moveToPlayer = false;
	public float camYOffset = 0f;
	public float camXOffset = 0f;

	private bool isZooming = false;
	private float currentZoom;
	private float zoomStartTime;
	private float zoomDuration;
	private float startZoom = 5f;
	private float endZoom = 10f;
	private float levelZoom;
	public float effectStartZoom = 12f;

	private bool fixPositionAfterMoving;
	private float currentDuration;
	private float duration;
	private Vector3 startPos;
	private Vector3 endPos;

	private bool isActive = true;

	private float followSpeed;
	private Camera myCam;
	private bool useUnscaledTime;
	private bool refreshTackleTargetsAfterMovement;


	public bool isBlocked
	{
		get;
		private set;
	}
	/// <summary>
	/// Maps each block reason to the Time.time at which it expires; isBlocked is recomputed from
	/// this dictionary after every change.
	/// </summary>
	private Dictionary<string, float> blockReasons = new Dictionary<string, float>();

	//Setter
	private void Awake()
	{
		me = this;
		isBlocked = false;

		myCam = GetComponent<Camera>();
		ToggleActive(true, true);
		// Captures the scene's starting size, which ResetZoom and the level start and end zooms
		// return to.
		levelZoom = myCam.orthographicSize;
	}

	public Vector3 GetOffset()
	{
		return new Vector3(camXOffset, camYOffset, -camZOffset);
	}

	public void ToggleActive(bool _isActive, bool force = false)
	{
		if (_isActive == isActive && !force)
		{
			return;
		}

		isActive = _isActive;
		myCam.enabled = isActive;
	}

	//Movement
	//Update
	void Update()
	{
		//Zoom
		if (isZooming)
		{
			// Progress runs from 0 at zoomStartTime to 1 after zoomDuration seconds of scaled
			// time: 1 second into a 2 second zoom gives 0.5 and a size halfway between startZoom
			// and endZoom.
			float progress = (Time.time - zoomStartTime) / zoomDuration;
			currentZoom = Mathf.Lerp(startZoom, endZoom, progress);
			myCam.orthographicSize = currentZoom;

			// At the end the size is pinned to endZoom and the zoom stops, leaving the size to
			// other calls.
			if (progress >= 1f)
			{
				myCam.orthographicSize = endZoom;
				isZooming = false;
			}
		}

		//Position
		if (isMoving)		{
			MakeMovement();
		}
		else if (!hasFixedPosition && PlayerMovement.me != null)
		{
			transform.position = GetDefaultPosition();
		}
	}

	//Zoom
	public float StartZooming(float startzoom, float endzoom, float _duration = 1f, bool force = false)
	{
		endZoom = endzoom;
		startZoom = startzoom;
		// A zero duration applies endzoom at once and returns 0; otherwise the returned duration
		// is how long a caller can wait.
		if (_duration == 0)
		{
			isZooming = false;
			currentZoom = endzoom;
			myCam.orthographicSize = currentZoom;
			return 0;
		}
		else
		{
			isZooming = true;
			zoomStartTime = Time.time;
			zoomDuration = _duration;
			return zoomDuration;
		}
	}

	public float StartZoomingLevelStart(float _duration = 2f, bool force = false)
	{
		endZoom = levelZoom;
		startZoom = effectStartZoom;

		isZooming = true;
		zoomStartTime = Time.time;
		zoomDuration = _duration;
		return zoomDuration;
	}

	public float StartZoomingLevelEnd(float _duration = 2f, bool force = false)
	{
		endZoom = effectStartZoom;
		startZoom = levelZoom;

		isZooming = true;
		zoomStartTime = Time.time;
		zoomDuration = _duration;
		return zoomDuration;
	}

	public void SetZoom(float zoom = 10f)
	{
		myCam.orthographicSize = zoom;
	}
	public void ResetZoom()
	{
		myCam.orthographicSize = levelZoom;
	}

	//Default Pos
	private Vector3 GetDefaultPosition()
	{
		// Example: player at (3, 4, 0) with camXOffset 0, camYOffset 1 and camZOffset 20 gives (3,
		// 5, -20).
		return PlayerMovement.me.transform.position - (Vector3.forward * camZOffset) + (Vector3.up * camYOffset) + (Vector3.right * camXOffset);
	}

	//usage outside of the CameraMover Script
	//Default Position
	public void ToggleFixedPosition(bool setFixed)
	{
		hasFixedPosition = setFixed;
	}

	public void SetCamOffset(float xOffset, float yOffset)
	{
		camYOffset = yOffset;
		camXOffset = xOffset;
	}

	public void Reset()
	{
		isMoving = false;
		hasFixedPosition = false;
		isBlocked = false;
		blockReasons.Clear();
	}

	//blocking
	private void AddBlock(string reason, float _duration)
	{
		// Adding an existing reason keeps the later of the two expiry times, so a shorter block
		// never cuts a longer one short.
		if (!blockReasons.ContainsKey(reason))
		{
			blockReasons.Add(reason, Time.time + _duration);
		}
		else
		{
			blockReasons[reason] = Mathf.Max(blockReasons[reason], Time.time + _duration);
		}

		isBlocked = true;
	}

	private void RemoveBlock(string reason)
	{
		if (!blockReasons.ContainsKey(reason))
		{
			return;
		}

		blockReasons.Remove(reason);
		isBlocked = blockReasons.Count > 0;
	}

	private void RemoveExpiredBlocks()
	{
		// The keys are copied first because removing Dictionary entries while enumerating its keys
		// throws.
		foreach (string reason in new List<string>(blockReasons.Keys))
		{
			if (Time.time >= blockReasons[reason])
			{
				blockReasons.Remove(reason);
			}
		}
		isBlocked = blockReasons.Count > 0;
	}

	public bool IsBlocked(string reason = "")
	{
		if (!isBlocked)
		{
			return false;
		}

		// With no reason, any active block refuses the move; with a reason, the move is refused
		// only if that reason is not itself among the blocks, so the holder of a block can keep
		// moving the camera.
		return (reason == "" || !blockReasons.ContainsKey(reason));
	}
		
	//Movement
	//Ziel, Geschwindigkeit
	public float MoveTo(Vector3 position, float _speed, bool fixPositionAfterwards = false, string block = "", bool overrideZ = false)
	{
		if (IsBlocked(block))
		{
			return 0f;
		}

		if (!overrideZ)
		{
			// The z value becomes -camZOffset as an absolute depth, not an offset from the target.
			position.z = -camZOffset;
		}
		//Movement Variables
		isMoving = true;
		moveToPlayer = false;
		hasFixedPosition = false;
		currentDuration = 0f;
		startPos = transform.position;
		endPos = position;
		// Duration is distance over speed: 10 units at speed 5 take 2 seconds, which is also the
		// block length and the returned value.
		duration = (endPos - startPos).magnitude / _speed;
		fixPositionAfterMoving = fixPositionAfterwards;

		//blocking
		if (block != "")
		{
			AddBlock(block, duration);
		}

		//Return
		return duration;
	}

	//Ziel, Dauer
	public void MoveTo_Duration(Vector3 position, float _duration, bool fixPositionAfterwards = false, string block = "", bool overrideZ = false)
	{
		if (IsBlocked(block))
		{
			return;
		}

		if (!overrideZ)
		{
			position.z = -camZOffset;
		}

		//Instant
		if (_duration == 0)
		{
			//moving
			isMoving = false;
			// A zero duration teleports and ends any running move; no block is added in this case.
			transform.position = position;
			hasFixedPosition = fixPositionAfterwards;
		}
		else
		{
			//movement variables
			isMoving = true;
			moveToPlayer = false;

			//blocking
			if (block != "")
			{
				AddBlock(block, _duration);
			}

			currentDuration = 0f;
			startPos = transform.position;
			endPos = position;
			duration = _duration;
			fixPositionAfterMoving = fixPositionAfterwards;
		}
	}

	public void SetUseUnscaledTime()
	{
		useUnscaledTime = true;
	}

	public void RefreshTackleTargetsAfterMovement()
	{
		refreshTackleTargetsAfterMovement = true;
	}

	private void MakeMovement()
	{
		if (!moveToPlayer)
		{
			//adjust position
			currentDuration += useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
			float progress = currentDuration / duration;
			transform.position = Vector3.Lerp(startPos, endPos, progress);

			if (progress >= 1f)
			{
				isMoving = false;
				hasFixedPosition = fixPositionAfterMoving;
				useUnscaledTime = false;

				if (refreshTackleTargetsAfterMovement)
				{
					PlayerMovement.me.RunRefreshTackleTargets();
				}
				refreshTackleTargetsAfterMovement = false;

				if (!hasFixedPosition)
				{
					// Expired blocks are cleared at this point, when a timed move ends without
					// fixing the position.
					RemoveExpiredBlocks();
				}
			}
		}
		else
		{
			Vector3 targetPos = GetDefaultPosition();
			// Each frame covers followSpeed * deltaTime of the remaining gap, slowing near the
			// player: at speed 5 and 0.02 s frames that is a tenth of the gap.
			Vector3 newPos = Vector3.Lerp(transform.position, targetPos, followSpeed * Time.deltaTime);
			transform.position = newPos;

			if (refreshTackleTargetsAfterMovement)
			{
				PlayerMovement.me.RunRefreshTackleTargets();
			}
			refreshTackleTargetsAfterMovement = false;

			// Arrival means within 0.02 units (0.0004 squared); the offsets then return to zero.
			if ((newPos - targetPos).sqrMagnitude < 0.0004f)
			{
				isMoving = false;
				moveToPlayer = false;
				hasFixedPosition = false;
				camYOffset = 0;
				camXOffset = 0;
				useUnscaledTime = false;
			}
		}
	}

	public void MoveToPlayer(float _speed, string block = "")
	{
		isMoving = true;
		moveToPlayer = true;
		followSpeed = _speed;

		if (block != "")
		{
			// IsBlocked ignores expiry times, so this zero-length block holds until
			// RemoveExpiredBlocks or Reset runs.
			AddBlock(block, 0);
		}
	}
}
