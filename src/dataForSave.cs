/*
 * One saved game, written whole by saveLoad.Save with BinaryFormatter, which needs the
 * [Serializable] mark and writes every field by name.
 */
using System;

/// <summary>
/// A saved game.
/// </summary>
[Serializable]
public class dataForSave {
	public string currentDate;
	/// <summary>
	/// A three-dimensional array; the formatter keeps its rank and bounds.
	/// </summary>
	public string[,,] objectConditions;
	public string afterAction;
	public string currentScene;
	public string previousScene;
	public float characterPosX;
	public float characterPosY;
	public float characterPosZ;
	public bool[] sceneInited;
	public int[] globalQuestVariables;
	public int globalCurrentSceneNum;
	public int currentInventoryOffset;
	public string[] tasks;
	public int gameTime;
	public bool[] progressChecked;
	public bool specialMode;
	public float[] currentCameraPositionsX;
	public float[] savedCharacterPosX;
	public float[] savedCharacterPosY;
	public string currentMusic;
	public string[] currentInventory;
}
