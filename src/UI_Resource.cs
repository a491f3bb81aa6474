/*
 * A resource display (HP bar, time-freeze energy, lives count, loading progress). Each enabled
 * one registers for its resourceType; UpdateUI fills its image with current/maximum, writes the
 * rounded current value into its text, and says whether a display was there.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UI_Resource : MonoBehaviour
{
	private static Dictionary<ResourceType, UI_Resource> displays = new Dictionary<ResourceType, UI_Resource> ();
	
	public ResourceType resourceType;
	public Image fillImage;
	public Text valueText;
	
	
	
	// == INITIALIZATION ==
	void OnEnable ()
	{
		displays[this.resourceType] = this;
	}
	
	void OnDisable ()
	{
		if (displays.ContainsKey (this.resourceType) && displays[this.resourceType] == this)
			displays.Remove (this.resourceType);
	}
	
	
	
	// == HANDLING ==
	public static bool UpdateUI (ResourceType resourceType, float current, float maximum)
	{
		if (!displays.ContainsKey (resourceType)) return false;
		
		UI_Resource display = displays[resourceType];
		
		if (display.fillImage != null)
			display.fillImage.fillAmount = current / maximum;
		
		if (display.valueText != null)
			display.valueText.text = Mathf.RoundToInt (current).ToString ();
		
		return true;
	}
}
