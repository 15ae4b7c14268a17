/*
 * Loads every asset of one named bundle and derives a key from the first Texture2D among them by
 * dropping its first and last two characters. It then lists, without path or extension, each
 * registered bundle name containing both TextureBody and that key.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModelInstanceData
{
	public string Name { get; private set; }
	public Object[] ModelResource { get; private set; }

	public List<string> ModelTextureBundleList = new List<string>();

	public void LoadData(string name)
	{
		this.Name = name;
		AssetBundle asset = Toolbox.AssetManager.Dictionary[this.Name].AssetBundle;
		this.ModelResource = asset.LoadAll();

		string textureBodyName = string.Empty;
		string attachKey = string.Empty;
		foreach (Object handle in this.ModelResource)
		{
			if (handle.GetType() == typeof(Texture2D))
			{
				textureBodyName = handle.name;
				// For a texture named xABC01 the key is ABC.
				attachKey = textureBodyName.Substring(1, textureBodyName.Length - 3);
				break;
			}
		}
		this.ModelTextureBundleList.Clear();
		if (attachKey.Length > 0)
		{
			string[] nameArray = Toolbox.AssetManager.Dictionary.GetAllBundleNames();
			foreach (string name2 in nameArray)
			{
				if (name2.Contains("TextureBody") && name2.Contains(attachKey))
				{
					this.ModelTextureBundleList.Add(System.IO.Path.GetFileNameWithoutExtension(name2));
				}
			}
		}
	}
}
