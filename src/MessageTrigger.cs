/*
 * Base for one-shot messages. On each level initialization a subclass fills in the title and
 * messages, and the trigger collider is enabled only if isActive was set, at least one message
 * exists and the simple save type is not yet recorded. When the player enters the collider,
 * ShowMessage queues the messages into UI_Messages, records the save type, disables this trigger
 * and raises OnMessageShown so other triggers whose type is now saved disable too. Linked Switches
 * flip the active state on every toggle.
 */
using System.Collections.Generic;
using UnityEngine;

public class MessageTrigger : MonoBehaviour
{
	protected string title;
	protected List<string> messages;
	public Collider2D coll;
	protected SimpleSaveType simpleSaveType;

	public bool isActive;
	[Tooltip ("Use only if the message should be enabled/disabled along with another object that is activated by a switch.")]
	public List<Switch> mySwitches;
	
	// events
	public delegate void MessageShownAction();
	public static event MessageShownAction OnMessageShown;
	
	
	
	// methods
	void Awake ()
	{
		if (this.coll == null) this.coll = GetComponent<Collider2D> ();
	}
	
	public virtual void Initialize () {}
	private void _Initialize ()
	{
		this.title = "";
		this.messages = new List<string> ();
		
		this.Initialize ();
		
		// For example, isActive true, one message and no saved type give true; if any one of these
		// fails, the collider stays off.
		bool newIsActive = this.isActive && this.messages.Count > 0 && !PlayerSaveHandler.me.HasSimpleSave (this.simpleSaveType);

		// Forced so the collider's enabled flag is set even when isActive does not change.
		this.ToggleActive (newIsActive, true);
	}
	
	
	
	void ReactToShownMessage ()
	{
		// Any other trigger sharing the same save type turns off once that type is recorded.
		if (PlayerSaveHandler.me.HasSimpleSave (this.simpleSaveType))
			this.ToggleActive (false);
	}
	
	void OnTriggerEnter2D (Collider2D coll)
	{		
		// Don't trigger if it is not the player character
		if (coll.gameObject != PlayerMovement.me.gameObject) return;
		
		this.ShowMessage ();
	}
	
	/// <summary>
	/// Reads messages[0] without a check, so it needs at least one message.
	/// </summary>
	public void ShowMessage ()
	{
		// Set first message
		UI_Messages.me.SetMessage (this.title, this.messages[0]);
		
		// Add following messages
		for (int i = 1; i < this.messages.Count; i ++)
			UI_Messages.me.AddMessage (this.messages[i]);

		
		// Save simple save type
		if (this.simpleSaveType != SimpleSaveType.None)
			PlayerSaveHandler.me.AddSimpleSaveType (this.simpleSaveType);
		
		this.ToggleActive (false);
		
		
		
		// inform other triggers
		OnMessageShown -= this.ReactToShownMessage;
		// Raised after this trigger has removed its own handler, so only other triggers react; the
		// handler is added back only on the next OnEnable.
		if (OnMessageShown != null) OnMessageShown ();
	}
	
	public void SwitchActive () { this.ToggleActive (!this.isActive); }
	void ToggleActive (bool _active, bool force = false)
	{
		if (this.isActive == _active && !force) return;
		this.isActive = _active;
		
		// Awake falls back to GetComponent, which can return null, so coll is checked here.
		if (this.coll != null) this.coll.enabled = _active;
	}
	
	void OnEnable ()
	{
		foreach (Switch s in this.mySwitches)
		{
			s.OnToggleActive += this.SwitchActive;
			s.OnToggleInactive += this.SwitchActive;
		}
		
		LevelController.OnInitializeLevel += this._Initialize;
		OnMessageShown += this.ReactToShownMessage;
	}
	void OnDisable ()
	{
		foreach (Switch s in this.mySwitches)
		{
			s.OnToggleActive -= this.SwitchActive;
			s.OnToggleInactive -= this.SwitchActive;
		}
		
		LevelController.OnInitializeLevel -= this._Initialize;
		OnMessageShown -= this.ReactToShownMessage;
	}
}
