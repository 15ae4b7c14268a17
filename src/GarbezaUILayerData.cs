/*
 * Sorts named Unity layers into background, 2D, debug and 3D groups, plus one combined dictionary.
 * It resolves each name to its index once, in the constructor, through LayerMask.NameToLayer. The
 * int overloads of the IsLayer checks search the values, and the string overloads search the keys.
 * A name not defined in the project maps to -1, so passing -1 to an int check is true for any
 * group holding such a name. The properties hand out the live dictionaries, so a caller's changes
 * alter later checks.
 */
using UnityEngine;
using System.Collections.Generic;

public class GarbezaUILayerData
{
	//======================================================================
	// フィールド
	private Dictionary<string, int> m_layerBgDictionary;
	private Dictionary<string, int> m_layer3dDictionary;
	private Dictionary<string, int> m_layer2dDictionary;
	private Dictionary<string, int> m_debugLayerDictionary;
	/// <summary>
	/// Holds every name from all four groups; because it is filled with Add, a name listed in two
	/// groups would throw.
	/// </summary>
	private Dictionary<string, int> m_allLayerDictionary;

	//======================================================================
	// コンストラクタ
	public GarbezaUILayerData()
	{
		m_layerBgDictionary = new Dictionary<string, int>();
		m_layer3dDictionary = new Dictionary<string, int>();
		m_layer2dDictionary = new Dictionary<string, int>();
		m_debugLayerDictionary = new Dictionary<string, int>();
		m_allLayerDictionary = new Dictionary<string, int>();
		
		
		// 後方2Dレイヤー
		string[] layerBgDictionary = { "BackGUI" };
		foreach (string key in layerBgDictionary)
		{
			// NameToLayer returns -1 for a name that is not defined in the layer settings.
			int layerValue = LayerMask.NameToLayer(key);
			m_layerBgDictionary.Add(key, layerValue);
			m_allLayerDictionary.Add(key, layerValue);
		}

		// 2Dレイヤー
		string[] layer2dDictionary = { "GUI", "FrontGUI", "TopGUI", "FadeGUI", "SystemGUI" };
		// If "GUI" is defined at index 8, IsLayer2D(8) and IsLayer2D("GUI") are both true.
		foreach (string key in layer2dDictionary)
		{
			int layerValue = LayerMask.NameToLayer(key);
			m_layer2dDictionary.Add(key, layerValue);
			m_allLayerDictionary.Add(key, layerValue);
		}

		// デバッグ用レイヤー
		string[] debugLayers = { "DebugGUI" };
		foreach (string key in debugLayers)
		{
			int layerValue = LayerMask.NameToLayer(key);
			m_debugLayerDictionary.Add(key, layerValue); 
			m_allLayerDictionary.Add(key, layerValue);
		}
		
		// 3Dレイヤー
		string[] layer3dDictionary = { "3DGUI" };
		foreach (string key in layer3dDictionary)
		{
			int layerValue = LayerMask.NameToLayer(key);
			m_layer3dDictionary.Add(key, layerValue);
			// "3DGUI" goes in both the 3D group and the combined dictionary, like the names in the
			// other groups.
			m_allLayerDictionary.Add(key, layerValue);
		}
	}

	//======================================================================
	// プロパティ
	public Dictionary<string, int> LayersBG
	{
		get
		{
			return m_layerBgDictionary;
		}
	}
	public Dictionary<string, int> Layers3D
	{
		get
		{
			return m_layer3dDictionary;
		}
	}
	public Dictionary<string, int> Layers2D
	{
		get
		{
			return m_layer2dDictionary;
		}
	}
	public Dictionary<string, int> DebugLayers
	{
		get
		{
			return m_debugLayerDictionary;
		}
	}
	public Dictionary<string, int> AllLayers
	{
		get
		{
			return m_allLayerDictionary;
		}
	}

	/// <summary>
	/// 後方2Dレイヤーかどうか判定する
	/// </summary>
	/// <param name="layer">レイヤーインデックス</param>
	/// <returns>真偽</returns>
	public bool IsLayerBG( int layer )
	{
		// ContainsValue scans every entry, unlike the key lookup in the string overload.
		return LayersBG.ContainsValue(layer);
	}

	/// <summary>
	/// 後方2Dレイヤーかどうか判定する
	/// </summary>
	/// <param name="layer">レイヤー名</param>
	/// <returns>真偽</returns>
	public bool IsLayerBG( string layer )
	{
		// Name checks are case-sensitive, because the dictionaries use the default string
		// comparer.
		return LayersBG.ContainsKey(layer);
	}

	/// <summary>
	/// 3Dレイヤーかどうか判定する
	/// </summary>
	/// <param name="layer">レイヤーインデックス</param>
	/// <returns>真偽</returns>
	public bool IsLayer3D( int layer )
	{
		// A layer index belongs to the 3D group only if it matches the index resolved for "3DGUI".
		return Layers3D.ContainsValue(layer);
	}
	
	/// <summary>
	/// 3Dレイヤーかどうか判定する
	/// </summary>
	/// <param name="layer">レイヤー名</param>
	/// <returns>真偽</returns>
	public bool IsLayer3D( string layer )
	{
		return Layers3D.ContainsKey(layer);
	}

	/// <summary>
	/// 2Dレイヤーかどうか判定する
	/// </summary>
	/// <param name="layer">レイヤーインデックス</param>
	/// <returns>真偽</returns>
	public bool IsLayer2D( int layer )
	{
		// Any of the five 2D names that resolves to the given index makes this true.
		return Layers2D.ContainsValue(layer);
	}

	/// <summary>
	/// 2Dレイヤーかどうか判定する
	/// </summary>
	/// <param name="layer">レイヤー名</param>
	/// <returns>真偽</returns>
	public bool IsLayer2D( string layer )
	{
		return Layers2D.ContainsKey(layer);
	}

	/// <summary>
	/// デバッグ用レイヤーかどうか判定する
	/// </summary>
	/// <param name="layer">レイヤーインデックス</param>
	/// <returns>真偽</returns>
	public bool IsLayerDebug( int layer )
	{
		// Only the single "DebugGUI" entry is checked.
		return DebugLayers.ContainsValue(layer);
	}

	/// <summary>
	/// デバッグ用レイヤーかどうか判定する
	/// </summary>
	/// <param name="layer">レイヤー名</param>
	/// <returns>真偽</returns>
	public bool IsLayerDebug( string layer )
	{
		return DebugLayers.ContainsKey(layer);
	}
}
