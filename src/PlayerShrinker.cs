/*
 * Shrinks the player to half scale and grows it back, changing the transform's scale over half a
 * second while keeping the sign of x so the facing direction survives. Shrinking works only after
 * SetCanShrink(true). The player grows again on level initialization, on death, and when the
 * X1_Shrink resource runs out; that resource is drained every frame while shrunk, once the scale
 * change has finished. OnShrink and OnGrow are raised when each change starts.
 */
using UnityEngine;

public class PlayerShrinker : MonoBehaviour
{
	public static PlayerShrinker me;
	public bool canShrink { get; private set; }
	public bool isShrunk { get; private set; }
	
	// events
	public delegate void ShrinkAction();
	public delegate void GrowAction();
	public static event ShrinkAction OnShrink;
	public static event GrowAction OnGrow;
	
	
	private bool changeSize;
	private Vector3 startSize;
	private Vector3 endSize;
	
	private float changeDuration;
	private float changeCurrentDuration;

	
	
	// == INITIALIZATION ==
	void Awake ()
	{
		if (me != null) return;
		me = this;
		
		this.isShrunk = false;
		
		this.SetCanShrink (false);
		this.ToggleShrink (false, true);
	}

	void OnEnable ()
	{
		LevelController.OnInitializeLevel += this.Grow;
		PlayerCharacter.OnPlayerDeath += this.Grow;
	}
	void OnDisable ()
	{
		LevelController.OnInitializeLevel -= this.Grow;
		PlayerCharacter.OnPlayerDeath -= this.Grow;
	}
	
	public void SetCanShrink (bool _on) { this.canShrink = _on; }
	
	public void SwitchShrinkState ()
    {
		if (!this.canShrink) return;

		this.ToggleShrink (!this.isShrunk, false);
    }
	
	private void Grow () { this.ToggleShrink (false, false); }
	public void ToggleShrink (bool _on, bool _init = false)
	{
		// Skips repeated or disallowed requests unless _init is set; Awake uses _init to reset the
		// scale while canShrink is still false.
		if (_on == this.isShrunk || !this.canShrink) { if (!_init) return; }
		
		this.isShrunk = _on;
		this.startSize = transform.localScale;
		// x is made positive for interpolation, and Update applies the current sign again each
		// frame.
		this.startSize.x = Mathf.Abs (this.startSize.x);
		
		this.changeCurrentDuration = 0f;
		
		if (this.isShrunk)
		{
			this.endSize = Vector3.one * .5f;
			this.changeDuration = .5f;
			if (OnShrink != null) OnShrink ();
		}
		else
		{
			this.endSize = Vector3.one;
			this.changeDuration = .5f;
			if (OnGrow != null) OnGrow ();
		}
		
		// No scale change runs when the scale already equals the target exactly.
		this.changeSize = (this.endSize != this.startSize);
	}

	
	// == HANDLING ==
	void Update ()
	{
		if (this.changeSize)
		{
			this.changeCurrentDuration += Time.deltaTime;
			// For example, 0.25 s into the 0.5 s change gives 0.5, so shrinking from 1 sets the
			// scale to 0.75; Lerp clamps values above 1, so a long frame lands exactly on endSize.
			float normalizedValue = (this.changeCurrentDuration) / (this.changeDuration);
			Vector3 newSize = Vector3.Lerp (this.startSize, this.endSize, normalizedValue);
			newSize.x *= Mathf.Sign (transform.localScale.x);
			
			transform.localScale = newSize; 
			
			if (normalizedValue >= 1)
				this.changeSize = false;
			
		}
		else if (this.isShrunk)
		{
			// while shrunk, drain some 'Shrink' resources
			PlayerResources.me.Drain (ResourceType.X1_Shrink);
			
			// Check if shrunk time is over, if it is then grow again
			if (LevelController.me.levelIsStarted && !PlayerResources.me.HasResource (ResourceType.X1_Shrink, 0f, false)) this.ToggleShrink (false);
		}
	}
}
