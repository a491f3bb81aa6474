/*
 * Keeps a UI Text in the current language. On Start and on every
 * StringDatabase.OnLocalizationChange, it replaces the text with the localized string for
 * stringType, using the text's current content as the fallback.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizationHelper : MonoBehaviour {

	public StringType stringType = StringType.None;
	
	private Text myText;
	private bool addedToLocalizationChange = false;
	
	private void Awake() {
		this.myText = this.GetComponent<Text>();
    }

	private void Start() {
		if (this.myText == null) {
			print("Warning: LocalizationHelper on " + this.gameObject.name + " has no Text!");
			return;
		}
		
        this.SetText();
	}

	public void SetText() {
		if (this.stringType == StringType.None
			|| StringDatabase.me == null) {
			return;
		}
		
		// adding text (for missing string id's)
		string blankText = SV.GetBlankText(this.myText.text);
		// When the id has no entry, GetLocalizedText stores this fallback, so the text already on
		// the component becomes the stored string.
		string localizedString = StringDatabase.me != null ? StringDatabase.me.GetLocalizedText(this.stringType, blankText) : "";

		if (localizedString != "") {
			this.myText.text = localizedString;
		}
	}
	public void SetText(string s, bool blankText = true) {
		if (blankText) {
			s = SV.GetBlankText(s);
		}
		this.myText.text = s;
	}
	
	private void OnEnable() {
		// Records the subscription, so OnDisable unsubscribes only after an OnEnable has
		// subscribed.
		this.addedToLocalizationChange = true;
        StringDatabase.OnLocalizationChange += this.SetText;
    }
    	
    private void OnDisable() {
        if (this.addedToLocalizationChange) {    		
            StringDatabase.OnLocalizationChange -= this.SetText;
        }
    }
}
