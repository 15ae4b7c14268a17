/*
 * Loads the word lists for tanka lines from a JSON text asset. The asset comes from an asset
 * bundle when one is loaded for the path, and otherwise from Resources. Each JSON entry becomes a
 * map of pieces stored under a running index: key 0 holds the full line, keys 1 to 5 hold its
 * parts, and key -1 holds the fail phrase. Readers get the count and fetch entries by that index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

namespace Mirabex
{
public class DataTango
{
	public Dictionary<int, Dictionary<int, string>> TankaDataList { get; set; }

	public DataTango ()
	{
		// The dictionary must exist before ReadTangoList runs, because ReadTangoList starts by
		// clearing it through Reset.
		TankaDataList = new Dictionary<int, Dictionary<int, string>> ();

		string file = "Story/TangoJSon";
		ReadTangoList (file);
	}

	/// <summary>
	/// アセットバンドルもしくはリソースからJSONを読み込む
	/// </summary>
	public void ReadTangoList (string tangoFile)
	{
		Reset ();

		TextAsset textAsset = null;

		GarbezaAssetBundleLoader loader = GarbezaAssetBundleLoader.GetBundleLoader ();
		AssetBundleHandle handle = loader.GetBundleHandle (tangoFile);
		if (handle != null && handle.AssetBundle != null) {
			textAsset = handle.AssetBundle.Load (tangoFile) as TextAsset;
		}

		if (textAsset == null) {
			string file = "Story/TangoJSon";
			textAsset = Resources.Load (file) as TextAsset;
		}

		// If neither source yields a text asset, the list stays empty after the Reset above, and
		// GetTankaWordsNum returns 0.
		if (textAsset == null) {
			return;
		}
		
		IDictionary decoded = (IDictionary)JsonReader.Deserialize (textAsset.text);
		IDictionary dat = (IDictionary)decoded [textAsset.name];
		int tanka_num = 0;

		// Entries are numbered 0, 1, 2 in the order the decoder yields the keys, not by the key
		// strings themselves.
		foreach (string i in dat.Keys) {
			IDictionary sentece = (IDictionary)dat [i];

			Dictionary<int, string> words = new Dictionary<int, string> ();

			words.Add (0, (string)sentece ["TangoAll"]);

			// Parts stop at the first empty one: if Tango3 is empty, the map holds only keys 0, 1,
			// 2 and -1, even when Tango4 has text.
			for (int j = 1; j <= 5; j++) {
				string mora = (string)sentece ["Tango" + j];
				if (mora.Length == 0) {
					break;
				}
				words.Add (j, mora);
			}

			string failWord = (string)sentece ["failWord"];
			if (failWord == null) {
				failWord = "噛んでんじゃねーよ！";
			}
			words.Add (-1, failWord);

			TankaDataList.Add (tanka_num, words);

			tanka_num++;
		}
	}

	public void Reset ()
	{
		TankaDataList.Clear ();
	}

	private void DumpTango ()
	{
		string text = string.Empty;
		foreach (KeyValuePair<int, Dictionary<int, string>> sentence in TankaDataList) {
			text += "Tango : " + sentence.Key + " /// ";


			foreach (KeyValuePair<int, string> word in sentence.Value) {
				text += word.Key + " = " + word.Value + " , ";
			}
			text += "\n";
		}
		Debug.LogWarning (text);
	}

	public int GetTankaWordsNum ()
	{
		return TankaDataList.Count;
	}

	public Dictionary<int, string> GetTankaWord (int id)
	{
		// Ids are dense from 0 to Count-1 because ReadTangoList numbers them that way, so any
		// larger id gives null.
		if (id >= TankaDataList.Count) {
			return null;
		}
		return TankaDataList [id];
	}
}
}
