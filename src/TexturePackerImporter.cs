/*
 * Reads a TexturePacker JSON atlas whose frames object maps file names to rectangles, and adds one
 * ImportTextureData per entry to the caller's dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>TexturePackerのjsonデータ読み込み用</summary>
public class TexturePackerImporter 
{
	/// <summary>
	/// jsonファイルを読み込みファイルデータ出力
	/// </summary>
	static public void GetTPTextureData(Dictionary<string, ImportTextureData> iconPartsData, string text )
	{
		// Each cast expects the listed field with the stated JSON type; a missing field or a value
		// of another type makes a cast throw.
		IDictionary dict = (IDictionary)JsonFx.Json.JsonReader.Deserialize(text);
		IDictionary frames = (IDictionary)dict["frames"];
		foreach (string key in frames.Keys) 
		{
			IDictionary frame = (IDictionary)frames[key];
			var importData = new ImportTextureData();
			var textureExtensionRegex = new Regex(".jpg$|.png$", RegexOptions.IgnoreCase);
			// Strips a trailing .jpg or .png regardless of case, so cardattr3.PNG becomes
			// cardattr3.
			importData.name = textureExtensionRegex.Replace(key, string.Empty);
			IDictionary pframe = (IDictionary)frame["frame"];
			importData.frame = new int[] {(int)pframe["x"],(int)pframe["y"],(int)pframe["w"],(int)pframe["h"]};
			importData.rotated = (bool)frame["rotated"];
			importData.trimmed = (bool)frame["trimmed"];
			IDictionary psSourceSize = (IDictionary)frame["spriteSourceSize"];
			importData.spriteSourceSize = new int[] {(int)psSourceSize["x"],(int)psSourceSize["y"],(int)psSourceSize["w"],(int)psSourceSize["h"]};
			IDictionary sourceSize = (IDictionary)frame["sourceSize"];
			importData.sourceSize = new int[] {(int)sourceSize["w"],(int)sourceSize["h"]};

			// Add throws on a name already in the dictionary, for example a.png and a.jpg in one
			// atlas, or a second call with the same dictionary.
			iconPartsData.Add(importData.name, importData);
		}
	}
}
