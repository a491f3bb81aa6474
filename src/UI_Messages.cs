/*
 * The message box. SetMessage opens it with a title and a first page, AddMessage queues further
 * pages, and the Okay button (Press_Okay) steps through them. While it is open the game is
 * menu-frozen; after the last page it hides and raises OnMessageDone.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UI_Messages : MonoBehaviour
{
	public static UI_Messages me;
	
	public delegate void MessageDoneAction();
	public static event MessageDoneAction OnMessageDone;
	
	public GameObject messageBox;
	public Text titleText;
	public Text messageText;
	
	private List<string> nextMessages = new List<string> ();
	private bool isOpen;
	
	
	
	// == INITIALIZATION ==
	void Awake ()
	{
		me = this;
		this.messageBox.SetActive (false);
	}
	
	
	
	// == HANDLING ==
	/// <summary>
	/// Shows the first page of a new message; pages still queued from an earlier message are dropped.
	/// </summary>
	public void SetMessage (string title, string text)
	{
		this.nextMessages.Clear ();
		this.titleText.text = title;
		this.messageText.text = text;
		
		if (this.isOpen) return;
		
		this.isOpen = true;
		this.messageBox.SetActive (true);
		TimeFreezer.me.ToggleTimeFreeze (true, FreezeReason.Menu, false);
	}
	
	public void AddMessage (string text)
	{
		this.nextMessages.Add (text);
	}
	
	/// <summary>
	/// Shows the next page, or closes the box after the last one.
	/// </summary>
	public void Press_Okay ()
	{
		if (!this.isOpen) return;
		
		if (this.nextMessages.Count > 0)
		{
			this.messageText.text = this.nextMessages[0];
			this.nextMessages.RemoveAt (0);
			return;
		}
		
		this.isOpen = false;
		this.messageBox.SetActive (false);
		TimeFreezer.me.ToggleTimeFreeze (false, FreezeReason.Menu, false);
		
		if (OnMessageDone != null)
			OnMessageDone ();
	}
}
