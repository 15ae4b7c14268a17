/*
 * Loads string tables from JSON text assets into one shared key-to-text dictionary and answers
 * lookups by key. Start parses the preinstalled assets and then registers the component as
 * Toolbox.SystemText. SetDownloadText later merges assets created through Toolbox.ObjectManager,
 * and Add merges an asset loaded from Resources under LocalTextPath. All sources fill the same
 * dictionary through Dictionary.Add, so a key that appears in two assets throws instead of
 * overriding.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class GarbezaSystemText : MonoBehaviour, IManager
{
	public string PreInTextPath;
	public string LocalTextPath;

	public TextAsset[] PreInTexts;

	public string[] DownloadTexts;
	/// <summary>
	/// Set after the first SetDownloadText and never cleared, so download texts are merged at most
	/// once.
	/// </summary>
	private bool startDownloadText = false;

	public Dictionary<string, string> SystemText { get; set; }

	void Start ()
	{
		SetPreInstallText();
		Toolbox.SystemText = this;
	}
	private void SetPreInstallText()
	{
		SystemText = new Dictionary<string, string>();
		foreach(TextAsset text in PreInTexts)
		{
			ParseTextAsset(text, SystemText, true);
		}
	}
	public void SetDownloadText()
	{
		if(startDownloadText == false)
		{
			if( SystemText == null )
			{
				// Creates the dictionary when SetDownloadText runs before Start has built it.
				SystemText = new Dictionary<string, string>();
			}
			foreach(string text in DownloadTexts)
			{
				CreateTextAsset(text, SystemText);
			}
			startDownloadText = true;
		}
	}

	private void CreateTextAsset(string name, Dictionary<string, string> dic)
	{
		TextAsset txt = null;

		// ObjectManager
		txt = Toolbox.ObjectManager.CreateObject(name) as TextAsset;
		// ParseTextAsset finds the JSON member by asset name, so a clone named "menu(Clone)" would
		// miss the "menu" member.
		txt.name = txt.name.Replace("(Clone)", string.Empty);

		ParseTextAsset(txt, dic);
	}

	private void LoadTextAsset(string name, Dictionary<string, string> dic, bool prein = false)
	{
		TextAsset txt = null;
		// Resourcesから読み込み
		if(prein)
		{
			txt = Resources.Load(PreInTextPath + "/" + name) as TextAsset;
		}
		else
		{
			txt = Resources.Load(LocalTextPath + "/" + name) as TextAsset;
		}
		
		ParseTextAsset(txt, dic, prein);
	}

	private void ParseTextAsset(TextAsset textAsset, Dictionary<string, string> dic, bool prein = false)
	{
		// A null asset is skipped without error; Resources.Load gives null when the path has no
		// TextAsset.
		if( textAsset == null )
		{
			return;
		}
		IDictionary data = (IDictionary)JsonReader.Deserialize(textAsset.text);
		// The JSON must hold an object member named like the asset; for an asset "menu" containing
		// {"menu":{"OK":"Yes"}}, key "OK" maps to "Yes".
		IDictionary textdata = (IDictionary)data[textAsset.name];
		
		foreach (string key in textdata.Keys)
		{
			dic.Add( key, (string)textdata[key] );
		}
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Initialize()
	{
		// Nothing to do.
	}

	/// <summary>
	/// テキストデータ追加.
	/// </summary>
	/// <param name="name">テキスト名.</param>
	public void Add( string name )
	{
		LoadTextAsset(name, SystemText, false);
	}

	/// <summary>
	/// Key値からテキスト取得.
	/// </summary>
	/// <returns>テキスト</returns>
	/// <param name="key">Key値</param>
	public string Get(string key)
	{
		// An unknown key yields an empty string rather than throwing.
		if( SystemText.ContainsKey(key) )
		{
			return SystemText[key];
		}

		return string.Empty;
	}
}
