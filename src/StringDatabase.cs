/*
 * Holds the strings of one language keyed by StringType, loaded through BetterStreamingAssets from
 * one JSON file per Localization under Localization/. SetLocalization swaps the dictionary and
 * raises OnLocalizationChange so listeners such as LocalizationHelper refresh. GetLocalizedText
 * serves lookups with a fallback supplied by the caller. In debug builds, unknown ids are written
 * into every language's file, and the non-English entries are tagged.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;
using Newtonsoft.Json;

public class StringDatabase : MonoBehaviour {
	public static StringDatabase me;
	private string localizationFolder = "";

	private Localization currentlyLoadedLocalization;

	public delegate void LocalizationChangeAction();
	public static event LocalizationChangeAction OnLocalizationChange;

	private Dictionary<StringType, string> localizedStrings;

	private void Awake() {
		// A second instance returns here without loading anything, so the first one stays as me.
		if (me != null) {
			return;
		}
		me = this;

		this.localizationFolder = GetLocalizationFolder();

		if (!Debug.isDebugBuild && SV.isMobile) {
			BetterStreamingAssets.Initialize();
		}

		this.localizedStrings = new Dictionary<StringType, string>();
        // force loads English even if the default value of currentlyLoadedLocalization already
        // equals it.
        this.SetLocalization(Localization.English, true);
	}
	
	public void SetLocalization(Localization _localization, bool force = false) {
		if (_localization == this.currentlyLoadedLocalization
			&& !force) {
			return;
		}

		this.currentlyLoadedLocalization = _localization;

		this.localizedStrings.Clear();
		// The dictionary is replaced, not merged, so entries that GetLocalizedText cached for the
		// previous language are dropped.
		this.localizedStrings = this.LoadLocalizationFile(this.currentlyLoadedLocalization);

		if (OnLocalizationChange != null) {
			OnLocalizationChange();
		}
	}

	public string GetCurrentLocalizationName() {
		return this.GetLocalizationName(this.currentlyLoadedLocalization);
	}
	public string GetLocalizationName(Localization loc) {
		if (loc == Localization.English) {
			return "English";
		} else if (loc == Localization.German) {
			return "Deutsch";
		} else if (loc == Localization.Russian) {
			return "PH: Russian";
		} else if (loc == Localization.Chinese) {
			return "PH: Chinese";
		} else {
			return "???";
		}
	}
	
	public string GetLocalizedText(StringType stringType, string currentString) {
		if (stringType == StringType.None) {
			return "?";
		}

		if (Debug.isDebugBuild) {
			// adding the current string to all localization files (if not existent)
			this.AddToAllLocalizations(stringType, currentString);
		}

		// return the actual localized string
		if (this.localizedStrings.ContainsKey(stringType)) {
			// Replace strips the tag wherever it appears, so untranslated entries show the text
			// they were added with; for example, "XXX: Start" is returned as "Start".
			return this.localizedStrings[stringType].Replace("XXX: ", ""); //remove "XXX" tag!
		} else {
			// An unknown id is cached with the caller's fallback, so later calls return that same
			// text without a file entry.
			this.localizedStrings.Add(stringType, currentString);
			return currentString;
		}
	}
	private void AddToAllLocalizations(StringType stringType, string currentString) {
		foreach (Localization loc in System.Enum.GetValues(typeof(Localization))) {
			// Every debug-build lookup reads each language's file. A file is rewritten in full
			// only when the id is missing from it.
			Dictionary<StringType, string> dic = this.LoadLocalizationFile(loc);
			if (!dic.ContainsKey(stringType)) {
				// tagging the non-english strings with "XXX" so we can find untranslated strings
				string text = currentString;
				if (loc != Localization.English) {
					text = "XXX: " + text;
				}
				
				dic.Add(stringType, text);
				this.SaveLocalizationFile(loc, dic);
			}
		}
	}

	public bool IsExistingLocalization(Localization loc) {
		return (loc == Localization.English
			|| loc == Localization.German
			);
	}

	#region loading/saving
	private void SaveLocalizationFile(Localization loc, Dictionary<StringType, string> strings) {
		if (!Debug.isDebugBuild) {
			return;
		}

		this.CreateLocalizationFolder();
		string path = this.localizationFolder + loc.ToString() + ".json";

		// create the file
		string json = Newtonsoft.Json.JsonConvert.SerializeObject(strings, Formatting.Indented);

		try {
			File.WriteAllText(path, json);
		} catch (System.Exception e) {
			Debug.Log("Can not save localization file " + path + ": " + e.GetType());
		}
	}

	private Dictionary<StringType, string> LoadLocalizationFile(Localization loc) {
		this.CreateLocalizationFolder();
		string path = this.localizationFolder + loc.ToString() + ".json";

		// load this file
		Dictionary<StringType, string> dic = new Dictionary<StringType, string>();
		bool success = false;

		// A missing file, a parse error or a null result all end in an empty dictionary. In debug
		// builds, that empty dictionary is also written back as the file.
		if (BetterStreamingAssets.FileExists(path)) {
            try {
				string fileContents = BetterStreamingAssets.ReadAllText(path);
                dic = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<StringType, string>>(fileContents);
                success = dic != null;
            } catch (System.Exception e) {
                success = false;
				Debug.Log("Can not load localization file " + path + ": " + e.GetType());
            }
		}

		if (!success) {
			dic = new Dictionary<StringType, string>();
			this.SaveLocalizationFile(loc, dic);
		}

		return dic;
	}


	private string GetLocalizationFolder() {
        return "Localization/";
    }
	private void CreateLocalizationFolder() {
		if (!Debug.isDebugBuild) {
			return;
		}

		string folder = this.GetLocalizationFolder();
		if (!System.IO.Directory.Exists(folder)) {
			System.IO.Directory.CreateDirectory(folder);
		}
    }
	#endregion
	

	#region being able to select non-supported languages with dev code (>'_')>
	public void SwitchToNextLanguage(int offset = 0) {
		// offset counts the languages already skipped. From index i, the next try is i+offset+1,
		// reset to index 0 once it reaches the array length. The enum's int value is used as the
		// array index.
		int newIndex = ((int)this.currentlyLoadedLocalization) + offset;
		newIndex++;
		Localization[] allValues = (Localization[]) System.Enum.GetValues(typeof(Localization));
		if (newIndex >= allValues.Length) {
			newIndex = 0;
		}

		// get new loc
		Localization newLoc = allValues[newIndex];
		
		// skip non-existing languages again
		if (!this.IsExistingLocalization(newLoc)) {
			// Only English and German pass IsExistingLocalization, so any other language is
			// skipped by retrying one position further.
			this.SwitchToNextLanguage(offset+1);
			return;
		}


		this.SetLocalization(newLoc);
		// The new choice is also passed to PlayerSaveHandler.
		PlayerSaveHandler.me.SetLocalization(this.currentlyLoadedLocalization);
	}
	#endregion
}
