/*
 * Static tables that sort the asset bundle list into resource categories by filename pattern. They
 * also hold equipment node paths, twin-weapon part names and the battle motion list.
 * GetModelBundle must run first: until then bundles is null, and GetSplitString and the
 * head-bundle getters throw when they index it. CreatePlayerBattleMotionSet likewise fills the
 * list that the motion count and lookup methods read. A weapon's mode-change type comes from its
 * object name and selects a material suffix.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;

public class ResourceTable {

	/// <summary>
	/// リソースのタイプ
	/// </summary>
	public enum ResourceType {
		Character	= 0,
		Head,
		Stage,
		Other,
		MapViewer,		//マップ生成
	}
	
	private static string[] bundles;
	
	// マッチングパターン
	private readonly static string[] matchPattern = new String[(int)ResourceType.MapViewer + 1]{

		"ModelBody..*.bytes$",
		"ModelHead..*.bytes$",
		"Field..*.bytes$",
		"Item.bytes$|" + "CommonBattleEffect.bytes",
		"Field..*.bytes$",
	};

	// 装備タイプ
	public enum MotionType{
		Normal,			//通常
		None,			//何もなし
	}

  // 装備ノードの名称
	private readonly static string headEquipNodeName = "reference/root/spine/head";			//頭装備
	private readonly static string weaponEquipOneHandNodeName = "reference/root/hips/spine/spine1/r_shoulder/r_arm/r_forearm/r_hand/r_wpn_attach1";	//片手
	/// <summary>
	/// Left forearm, left hand, right forearm, right hand; these indexes line up with the two
	/// suffix arrays below.
	/// </summary>
	private readonly static string[] weaponEquipCestaNodeName = new string[]{												//ツインモード
		"reference/root/hips/spine/spine1/l_shoulder/l_arm/l_forearm",
		"reference/root/hips/spine/spine1/l_shoulder/l_arm/l_forearm/l_hand",
		"reference/root/hips/spine/spine1/r_shoulder/r_arm/r_forearm",
		"reference/root/hips/spine/spine1/r_shoulder/r_arm/r_forearm/r_hand"};

  // ツイン武器の装備用の文字列
	private readonly static string[] weaponCestaSeparateNameLR = new string[]{"_l", "_l", "_r", "_r"};
	/// <summary>
	/// Paired with the LR array by node index to build a child path, e.g. index 1 gives the _l
	/// child and its _l_b part.
	/// </summary>
	private readonly static string[] weaponCestaSeparateNameAB = new string[]{"_l_a", "_l_b", "_r_a", "_r_b"};


	/// <summary>
	/// バトルタイプのアニメーション選定でのマッチングパターン
	/// </summary>
	private readonly static string[] playerBattleMotionMatchPattern = new string[]{
		"^m[0-1][0-9]_..*_",
		"[0-9][0-9][0-9]$",
	};
	
	
	/// <summary>
	/// 武器用モーションセット
	/// </summary>
	private static List<string>[] playerMotionSet = new List<string>[System.Enum.GetValues(typeof(MotionType)).Length - 1];
	
	/// <summary>
	/// 武器の種類判別用
	/// </summary>
	private readonly static string[] weaponTypeMatchPattern = new string[]{
		"^swd|^axe",
		"^gun",
		"^glt",
		"^ktn",
	};

	public static string[] Bundles{
		get{return(bundles);}
	}
	
	/// <summary>
	/// アセットバンドル名を取得
	/// </summary>
	public static void GetModelBundle(){
		Toolbox.AssetManager.Dictionary.GetBundleFileList();

		// Rebuilt on each call. Every entry starts null and stays null if no line matches its
		// pattern; string += on null simply yields the appended text.
		bundles = new String[System.Enum.GetValues(typeof(ResourceType)).Length];
		string bundleListStr = Toolbox.AssetManager.Dictionary.BundleList;
		
		string[] strList = bundleListStr.Split('\n');
		for(int i = 0; i < System.Enum.GetValues(typeof(ResourceType)).Length; i++){
			for(int j = 0; j < strList.Length; j++){
				if(Regex.IsMatch(strList[j], matchPattern[i])){
					bundles[i] += strList[j] + "\n";
				}
			}
		}
	}
	
	/// <summary>
	/// 文字列を取得
	/// </summary>
	/// <returns>The string.</returns>
	public static string[] GetSplitString(ResourceType type){
		char[] separator = new char[]{'\n'};
		if(bundles[(int)type] == null){
			return null;
		}
		// RemoveEmptyEntries drops the empty tail left by the trailing newline, so "a\nb\n" gives
		// two names.
		return bundles[(int)type].Split(separator, System.StringSplitOptions.RemoveEmptyEntries);
	}
	
	/// <summary>
	/// ツインブレイドかチェック
	/// </summary>
	public static bool IsWeaponCesta(GameObject weaponObject){
		if(weaponObject == null){
			return false;
		}
		return false;
	}

	/// <summary>
	/// 頭装備のノード名を取得
	/// </summary>
	public static string GetHeadEquipNodeName(){
		return headEquipNodeName;
	}

	/// <summary>
	/// 武器片手のノード名を取得
	/// </summary>
	public static string GetWeaponEquitOneHandNodeName(){
		return weaponEquipOneHandNodeName;
	}

	/// <summary>
	/// 武器ツインの装備ノード数
	/// </summary>
	public static int GetWeaponCestaEquipLength(){
		return weaponEquipCestaNodeName.Length;
	}

	/// <summary>
	/// 装備する武器ツインのノード名
	/// </summary>
	public static string GetWeaponEquipCestaNodeName(int index){
		return weaponEquipCestaNodeName[index];
	}

	/// <summary>
	/// ツインブレイドのパーツの名称を取得
	/// </summary>
	public static string GetWeqponCestaName(GameObject weaponObject, int index){
		if(weaponObject == null){
			return null;
		}
		// Keeps the first seven characters of the name, so names shorter than that make Substring
		// throw. E.g. "abc1234_x" with index 2 gives "abc1234_r/abc1234_r_a".
		string _weaponName = weaponObject.name.Substring(0, 7);
		return _weaponName + weaponCestaSeparateNameLR[index] + "/" + _weaponName + weaponCestaSeparateNameAB[index];
	}
	
	/// <summary>
	/// バトルの際のモーション用のモーションセットを作成(種類用)
	/// </summary>
	private static void GetPlayerBattleMotionSet(List<string> allMotion, int type){
		for(int i = 0;i < allMotion.Count; i++){
			if(!Regex.IsMatch(allMotion[i], playerBattleMotionMatchPattern[0])){
				continue;
			}
			if(!Regex.IsMatch(allMotion[i], playerBattleMotionMatchPattern[1])){
				continue;
			}
			// The type argument only chooses the list; every type receives the same filtered
			// names.
			playerMotionSet[type].Add(allMotion[i]);
		}
		
		if(playerMotionSet[type].Count > 0){
			playerMotionSet[type].Sort();
		}
	}
	
	/// <summary>
	/// 武器でのモーションセットを初期化
	/// </summary>
	public static void ClearPlayerBattleMotionSet(){
		for(int i = 0; i < System.Enum.GetValues(typeof(MotionType)).Length - 1; i++){
			if(playerMotionSet[i] == null){
				continue;
			}
			playerMotionSet[i].Clear();
		}
	}
	
	/// <summary>
	/// 武器でのモーションセットを作成
	/// </summary>
	public static void CreatePlayerBattleMotionSet(List<string> allMotion){
		for(int i = 0; i < System.Enum.GetValues(typeof(MotionType)).Length - 1; i++){
			// Each call replaces every slot with a new list, discarding results from an earlier
			// call.
			playerMotionSet[i] = new List<string>();
			playerMotionSet[i].Clear();
			GetPlayerBattleMotionSet(allMotion, i);
		}
	}
	
	/// <summary>
	/// プレイヤーバトル時のモーション数取得
	/// </summary>
	public static int GetPlayerBattleMotionSetNum(MotionType type){
		if(playerMotionSet[(int)type] == null){
			return 0;
		}
		return playerMotionSet[(int)type].Count;
	}
	
	/// <summary>
	/// プレイヤーバトル時のモーションを取得
	/// </summary>
	public static string GetPlayerBattleMotionSet(MotionType type, int index){
		if(playerMotionSet[(int)type] == null){
			return null;
		}
		// index must be below GetPlayerBattleMotionSetNum for the same type, or List indexing
		// throws.
		return playerMotionSet[(int)type][index];
	}
	
	/// <summary>
	/// 武器のタイプを取得
	/// </summary>
	public static MotionType GetWeaponType(GameObject weaponObject){
		return MotionType.Normal;
	}

	/// <summary>
	/// 武器の形態変化タイプを取得
	/// </summary>
	public static WeaponModeChangeType GetWeaponModeChangeType(GameObject weaponObject){
		if(weaponObject == null){
			return WeaponModeChangeType.Default;
		}
		// The special pattern is checked first, so a name ending in 1 and three more digits, such
		// as gun1001, is FinalForm whatever its prefix.
		if(Regex.IsMatch(weaponObject.name, weaponModeChangeSpecialTypeMatchPattern[0])){
			return WeaponModeChangeType.FinalForm;
		}
		// Otherwise the index of the first matching prefix is cast to the enum: swd gives Default,
		// axe gives Ax, gun gives Gun, glt gives Cesta and ktn gives Blade, so the pattern order
		// must follow the enum.
		for(int i = 0; i < weaponModeChangeTypeMatchPattern.Length; i++){
			if(Regex.IsMatch(weaponObject.name, weaponModeChangeTypeMatchPattern[i])){
				return (WeaponModeChangeType)i;
			}
		}
		return WeaponModeChangeType.Default;
	}

	/// <summary>
	/// 武器形態変化時のマテリアル名を取得
	/// </summary>
	public static string GetWeaponModeChangeMaterialName(WeaponModeChangeType type){
		// One suffix per WeaponModeChangeType value in enum order, e.g. Gun (2) gives _01B.
		return modeChangeMaterialName[(int)type];
	}

	/// <summary>
	/// 武器のバンドル数取得
	/// </summary>
	public static int GetWeaponBundleNum(){
		return 0;
	}
	
	/// <summary>
	/// 武器のバンドル名取得
	/// </summary>
	public static string GetWeaponBundleName(int index){
		return null;
	}
	
	/// <summary>
	/// 頭装備のバンドル数取得
	/// </summary>
	public static int GetHeadBundleNum(){
		string[] split = GetSplitString(ResourceType.Head);
		if(split == null){
			return 0;
		}
		// The count and GetHeadBundleName split the same Head entry, so valid indexes run from 0
		// to count minus one.
		return split.Length;
	}
	
	/// <summary>
	/// 頭装備のバンドル名取得
	/// </summary>
	public static string GetHeadBundleName(int index){
		string[] split = GetSplitString(ResourceType.Head);
		if(split == null){
			return null;
		}
		return split[index];
	}
	
	/// <summary>
	/// マップに設置したオブジェクトのリストから、必要なモデルオブジェクト名を取得する
	/// </summary>
	/// <returns>The map object name from text asset.</returns>
	/// <param name="objects">Loaded objects.</param>
	public static string GetMapObjectNameFromTextAsset(UnityEngine.Object[] objects){
		if(objects == null){
			return null;
		}
		for (int i=0; i < objects.Length; i++) {
			if(objects[i].GetType() != typeof(TextAsset)){
				continue;
			}
			TextAsset textAssetObject = (TextAsset)objects[i];
			if(textAssetObject.text == null){
				continue;
			}
			string[] lines = textAssetObject.text.Split(
				           new String[] { "\n" },StringSplitOptions.RemoveEmptyEntries 
			);
			for(int j=0; j < lines.Length; j++){
				string[] datas = lines[j].Split(
				                 new String[] { "," }, StringSplitOptions.RemoveEmptyEntries
				);
				// Each line is expected as name,type. Lines with another field count are skipped,
				// and the first line whose type reads UnityEngine.Object returns its name, e.g.
				// "Rock,UnityEngine.Object" gives Rock.
				if(datas.Length != 2){
					continue;
				}
				if(datas[1] != typeof(UnityEngine.Object).ToString()){
					continue;
				}
				return datas[0];
			}
		}
		return null;
	}
	
	/// <summary>
	/// 武器での形態変化タイプ
	/// </summary>
	public enum WeaponModeChangeType{
		Default,
		Ax,
		Gun,
		Cesta,
		Blade,
		FinalForm,
	}
	
	/// <summary>
	/// 武器での形態変化タイプのマッチングパターン
	/// </summary>
	private readonly static string[] weaponModeChangeTypeMatchPattern = new string[]{
		"^swd",
		"^axe",
		"^gun",
		"^glt",
		"^ktn",
	};
	private readonly static string[] weaponModeChangeSpecialTypeMatchPattern = new string[]{
		"[1][0-9][0-9][0-9]$",
	};
	private readonly static string[] modeChangeMaterialName = new string[]{
		"_01",
		"_01A",
		"_01B",
		"_01C",
		"_01D",
		"_01E",
	};
}
