using System;

/// <summary>
/// The saved options and achievements.
/// </summary>
[Serializable]
public class dataForOptions {
	public bool[] coffeeCheck;
	public bool musicOn;
	public bool tipsOn;
	public bool speechOn;
	public string selectedLanguage;
}
