/*
 * Loads the UI strings for the current language from XML translation assets into a label-to-text
 * dictionary and applies them to the Text components of the listed objects. LoadStrings parses
 * each asset whose name contains GameModel's language, falling back to the first asset when none
 * match, through SmallXmlParser into LocHandler, which adds one entry per element keyed by its
 * name attribute.
 */
using UnityEngine;
using System.Collections.Generic;
using Mono.Xml;
using System.IO;
using UnityEngine.UI;

public class LocalizationAssistant : MonoBehaviour {

	public static LocalizationAssistant main;
	public TextAsset[] translations;

	private SmallXmlParser parser = new SmallXmlParser ();
	private LocHandler handler = new LocHandler ();
	private Dictionary<string, string> allStrings = new Dictionary<string, string> ();

	public GameObject[] objects;

	private void Awake(){
		if (main == null) {
			// Only the first instance loads strings and becomes main; later instances stay but
			// load nothing.
			main = this;
			LoadStrings ();
		}
	}

	public void LoadStrings(){
		string currLang = string.Empty;
		if (GameModel.Instance != null)
			currLang = GameModel.Instance.Language;
		bool foundTransl = false;
		allStrings.Clear ();
		handler.allStrings = allStrings;
		for (int i = 0; i < translations.Length; i++) {
			// Several matching assets are all parsed into one dictionary; a repeated label keeps
			// its first text and logs a warning.
			if (currLang != string.Empty && translations [i].name.Contains (currLang)) {
				TextReader reader = new StringReader (translations [i].text);
				parser.Parse (reader, handler);
				foundTransl = true;
			}
		}
		if (!(foundTransl) && translations.Length > 0) {
			TextReader reader = new StringReader (translations [0].text);
			parser.Parse (reader, handler);
		}

		foreach (GameObject go in objects) {
			if (go != null) {
				string s = GetString (go.name);
				// An object whose name has no string keeps its current text.
				if (s.Length > 0) {
					go.GetComponent<Text> ().text = s;
				}
			}
		}
	}

	public string GetString(string label){
		if (allStrings.ContainsKey (label)) {
			return allStrings [label].Replace ("\\'", "'");
		} else {
			Debug.LogWarning ("String missing: " + label);
			return string.Empty;
		}
	}

	public string TutorialStep (int level, int step)
    {
		string label = "Tutorial" + level + "_" + step;
		if (allStrings.ContainsKey (label)) {
			return allStrings [label].Replace ("\\'", "'");
		} else {
			// The fallback shows the step 1-based, so step 0 reads as step 1.
			return "Tutorial on level " + level + ", step " + (step + 1);
		}
	}

	private class LocHandler : SmallXmlParser.IContentHandler {

		private string curName;
		private string curStr;


		public Dictionary<string, string> allStrings;

		public void OnStartElement (string name, SmallXmlParser.IAttrList attrs){
			curName = string.Empty;
			curStr = string.Empty;
			for (int i = 0; i < attrs.Length; i++) {
				if (attrs.GetName (i) == "name") {
					curName = attrs.GetValue (i);
					break;
				}
			}
		}
		public void OnChars (string s){
			// Only the text from the latest OnChars call before the end tag is kept.
			curStr = s;
		}
		public void OnEndElement (string name){
			if (allStrings.ContainsKey(curName)) {
				Debug.LogWarning ("Duplicate translation: " + curName);
			} else {
				allStrings.Add (curName, curStr);
			}
		}

		public void OnStartParsing (SmallXmlParser parser){}
		public void OnEndParsing (SmallXmlParser parser){}
		public void OnProcessingInstruction (string name, string text){}
		public void OnIgnorableWhitespace (string text){}
	}
}
