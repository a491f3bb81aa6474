/*
 * The big centred text (level names, "x3" lives, "Continue?"). Lives texts show the life image
 * beside them. The object itself stays active, as CameraEffects parents its spawned text
 * effects under it; only the text and the image are shown and hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_LifeLost : MonoBehaviour
{
	public static UI_LifeLost me;
	
	public Text text;
	public GameObject lifeImage;
	
	private bool isVisible;
	private bool showLifeImage;
	
	
	
	// == INITIALIZATION ==
	void Awake ()
	{
		me = this;
		this.ToggleVisible (false);
	}
	
	
	
	// == HANDLING ==
	public void SetText (string _text, bool _showLifeImage = true)
	{
		this.text.text = _text;
		this.showLifeImage = _showLifeImage;
		this.lifeImage.SetActive (this.isVisible && this.showLifeImage);
	}
	
	public void ToggleVisible (bool _visible)
	{
		this.isVisible = _visible;
		this.text.gameObject.SetActive (this.isVisible);
		this.lifeImage.SetActive (this.isVisible && this.showLifeImage);
	}
}
