/*
 * The pointer area. A Fire press (pointer from Fire_X/Fire_Y as screen fractions) raises
 * OnStartPress with the world point and then fires the laser gun, or, while time is frozen,
 * raises OnFireInTimeFreeze. The release raises OnStopPress. Presses are ignored while a menu
 * covers the screen.
 */
using UnityEngine;

public class UI_TouchShoot : MonoBehaviour
{
	public delegate void StartPressAction(Vector3 worldPosition);
	public static event StartPressAction OnStartPress;
	
	public delegate void StopPressAction();
	public static event StopPressAction OnStopPress;
	
	public delegate void FireInTimeFreezeAction(Vector3 worldPosition);
	public static event FireInTimeFreezeAction OnFireInTimeFreeze;
	
	public static bool isPressed { get; private set; }
	
	
	
	// == HANDLING ==
	void Update ()
	{
		bool pressed = InputControl.me.IsPressed (ButtonName.Fire);
		
		if (pressed && !isPressed && !TimeFreezer.me.isMenuFrozen)
			this.StartPress ();
		else if (!pressed && isPressed)
			this.StopPress ();
	}
	
	private void StartPress ()
	{
		float x = InputControl.me.GetFloat (ButtonName.Fire_X) * Screen.width;
		float y = InputControl.me.GetFloat (ButtonName.Fire_Y) * Screen.height;
		
		Vector3 pos = Camera.main.ScreenToWorldPoint (new Vector3 (x, y, 0));
		pos.z = 0;
		
		isPressed = true;
		
		if (OnStartPress != null)
			OnStartPress (pos);
		
		if (!TimeFreezer.me.isFrozen)
			PlayerShooter.me.Fire ();
		else if (OnFireInTimeFreeze != null)
			OnFireInTimeFreeze (pos);
	}
	
	private void StopPress ()
	{
		isPressed = false;
		
		if (OnStopPress != null)
			OnStopPress ();
	}
}
