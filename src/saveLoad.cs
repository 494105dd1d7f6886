/*
 * Each slot has its own file named from its number, so slot 2 gives save2.gd, and the options go
 * to options.gd. write serializes with BinaryFormatter, read deserializes, and the public methods
 * cast the result back.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Game slots and options as files under Application.persistentDataPath; a missing file loads as null.
/// </summary>
public class saveLoad {
	public static void Save (dataForSave data, int slot){
		write ("save" + slot + ".gd", data);
	}

	public static dataForSave Load (int slot){
		return (dataForSave)read ("save" + slot + ".gd");
	}

	public static void SaveOptions (dataForOptions options){
		write ("options.gd", options);
	}

	public static dataForOptions LoadOptions (){
		return (dataForOptions)read ("options.gd");
	}

	private static void write (string fileName, object data){
		// File.Create replaces a slot's earlier file, and using closes the stream even when
		// Serialize throws.
		using (FileStream file = File.Create (Path.Combine (Application.persistentDataPath, fileName))) {
			new BinaryFormatter ().Serialize (file, data);
		}
	}

	private static object read (string fileName){
		string path = Path.Combine (Application.persistentDataPath, fileName);
		if (!File.Exists (path)) {
			return null;
		}
		using (FileStream file = File.OpenRead (path)) {
			return new BinaryFormatter ().Deserialize (file);
		}
	}
}
