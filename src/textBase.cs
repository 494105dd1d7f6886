using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The texts of the selected language, read from Resources/texts/LANG.txt: one "key=text" a line, where a key
/// may carry a speaker prefix "speaker%%" and a dialog suffix "^dialogSet^N".
/// </summary>
public class textBase : MonoBehaviour {
	public static textBase Instance;
	private string loadedLanguage;
	private Dictionary<string, string> texts = new Dictionary<string, string> ();
	private Dictionary<string, string> fullIDs = new Dictionary<string, string> ();

	void Awake (){
		Instance = this;
	}

	public string getTextByID (string id, int lineLength){
		string key = findKey (id);
		if (key == null) {
			return "not_found";
		}
		return wrapLines (texts [key], lineLength);
	}

	/// <summary>
	/// The stored key, speaker prefix included; the id itself when there is none.
	/// </summary>
	public string getTextFullID (string id){
		string key = findKey (id);
		return key == null ? id : fullIDs [key];
	}

	// An id is looked up without its speaker prefix; a bare name also finds phrase 1 of that name.
	private string findKey (string id){
		if (loadedLanguage != game_interface.Instance.selectedLanguage) {
			loadTexts ();
		}
		id = withoutSpeaker (id);
		if (texts.ContainsKey (id)) {
			return id;
		}
		if (!id.Contains ("^dialogSet^") && texts.ContainsKey (id + "^dialogSet^1")) {
			return id + "^dialogSet^1";
		}
		return null;
	}

	private void loadTexts (){
		loadedLanguage = game_interface.Instance.selectedLanguage;
		texts.Clear ();
		fullIDs.Clear ();
		TextAsset table = (TextAsset)Resources.Load ("texts/" + loadedLanguage);
		foreach (string line in table.text.Split ('\n')) {
			int separator = line.IndexOf ('=');
			if (separator < 0) {
				continue;
			}
			string fullID = line.Substring (0, separator);
			string id = withoutSpeaker (fullID);
			texts [id] = line.Substring (separator + 1).TrimEnd ('\r').Replace ("\\n", "\n");
			fullIDs [id] = fullID;
		}
	}

	private string withoutSpeaker (string id){
		return id.Contains ("%%") ? id.Substring (id.IndexOf ("%%") + 2) : id;
	}

	// Lines are broken at spaces so that none is longer than lineLength, unless a single word is.
	private string wrapLines (string text, int lineLength){
		List<string> lines = new List<string> ();
		foreach (string paragraph in text.Split ('\n')) {
			string line = string.Empty;
			foreach (string word in paragraph.Split (' ')) {
				if (line.Length > 0 && line.Length + 1 + word.Length > lineLength) {
					lines.Add (line);
					line = word;
				} else {
					line = line.Length == 0 ? word : line + " " + word;
				}
			}
			lines.Add (line);
		}
		return string.Join ("\n", lines);
	}
}
