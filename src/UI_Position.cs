/*
 * A movable control (joystick, jump or freeze-time button). x, y and scale are its local position
 * and size; they are restored from the save at start and stored by PlayerSave_Ananas.Initialize.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_Position : MonoBehaviour
{
	public UIPositionSave uiPositionSave;
	
	public float x { get; private set; }
	public float y { get; private set; }
	public float scale { get; private set; }
	
	
	
	// == INITIALIZATION ==
	void Awake ()
	{
		this.x = this.transform.localPosition.x;
		this.y = this.transform.localPosition.y;
		this.scale = this.transform.localScale.x;
	}
	
	void Start ()
	{
		List<float> saved = PlayerSaveHandler.me.playerSave.GetUIPosition (this.uiPositionSave);
		
		if (saved.Count == 3)
			this.SetPosition (saved[0], saved[1], saved[2]);
	}
	
	
	
	// == HANDLING ==
	public void SetPosition (float _x, float _y, float _scale)
	{
		this.x = _x;
		this.y = _y;
		this.scale = _scale;
		
		this.transform.localPosition = new Vector3 (this.x, this.y, this.transform.localPosition.z);
		this.transform.localScale = new Vector3 (this.scale, this.scale, 1f);
	}
}
