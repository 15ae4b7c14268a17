/*
 * Parses a JSON sprite sheet into a dictionary keyed by sprite name without its image extension,
 * each entry holding the sprite's outer rectangle from "frames", and reads the texture size from
 * "meta". Import clears the dictionary first, so each call replaces the previous contents.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using JsonFx.Json;

/**
 * スプライト情報.
 */ 
public class GarbezaUISpriteParts
{
	public Rect outer;
	public Rect inner;
}
	
/**
 * スプライト情報リスト.
 */ 
public class GarbezaUISpriteList
{
	public int textureWidth;
	public int textureHeight;
	public Dictionary<string, GarbezaUISpriteParts> partsDic;

	public GarbezaUISpriteList()
	{
		partsDic = new Dictionary<string, GarbezaUISpriteParts>();
	}

	/**
	 * JSONからの読み込み
	 */	
	public void Import(TextAsset atlasSheet,TextAsset appendSheet)
	{
		partsDic.Clear();
		
		IDictionary top = (IDictionary)JsonReader.Deserialize(atlasSheet.text);

		IDictionary frames = (IDictionary)top["frames"];
		
		foreach(string key in frames.Keys)
		{
			IDictionary a = (IDictionary)frames[key];
			
			GarbezaUISpriteParts parts = new GarbezaUISpriteParts();
				
			// 拡張子除去
			string wo_ext;
			System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(
			    ".jpg$|.png$", System.Text.RegularExpressions.RegexOptions.IgnoreCase
			);
			// Strips a trailing jpg or png extension in any case, so "icon.PNG" becomes "icon";
			// two files that differ only by extension get the same key, and Add throws.
			wo_ext = r.Replace(key, string.Empty);
				
			// SpriteOuter抽出
			IDictionary b = (IDictionary)a["frame"];
				
			parts.outer = new Rect(
				(int)b["x"],
				(int)b["y"],
				(int)b["w"],
				(int)b["h"]
			);
			
			partsDic.Add(wo_ext,parts);
		}
		
		// meta情報取得
		IDictionary meta = (IDictionary)top["meta"];
		IDictionary size = (IDictionary)meta["size"];
		textureWidth = (int)size["w"];
		textureHeight = (int)size["h"];
	}

	/**
	 * スプライトパーツが見つかった時はtrueを返す
	 */
	public bool IsSpriteParts(string name)
	{
		return partsDic.ContainsKey(name);
	}
	
	/**
	 * スプライトパーツを返す。(参照が欲しい場合)
	 */
	public bool GetSpriteParts(string name, out GarbezaUISpriteParts parts)
	{
		return partsDic.TryGetValue(name, out parts);
	}
	
	/**
	 * スプライトリストの配列を返す.
	 */ 
	public string[] GetSpriteList()
	{
		var lst = new List<string>();
		
		// Names come out in the dictionary's enumeration order.
		foreach(var parts in partsDic)
			lst.Add(parts.Key);
		
		return lst.ToArray();
	}
}
