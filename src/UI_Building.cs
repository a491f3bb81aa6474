/*
 * The building panel, shown when the player enters a building. The player cannot move while it
 * is open; its close button calls Press_Close.
 */
using UnityEngine;

public class UI_Building : MonoBehaviour
{
	public static UI_Building me;
	
	public GameObject panel;
	
	
	
	// == INITIALIZATION ==
	void Awake ()
	{
		me = this;
		this.panel.SetActive (false);
	}
	
	
	
	// == HANDLING ==
	public void SpawnUI (bool show, Building _building)
	{
		this.panel.SetActive (show);
		
		if (show)
			PlayerMovement.me.AddFreeze (MovementFreeze.Building);
		else
			PlayerMovement.me.RemoveFreeze (MovementFreeze.Building);
	}
	
	
	
	// == BUTTONS ==
	public void Press_Close ()
	{
		this.SpawnUI (false, null);
	}
}
