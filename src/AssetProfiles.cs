/*
 * Builds download lists, called profiles, that name one bundle file per line, and holds counts
 * read from a bundled JSON file. GetProfile expands a named profile and inlines "@include" lines
 * recursively, while GetProfileOne decides where each name's text comes from. Names starting with
 * '@' come from text stored by LoadProfile, bracketed names are generated from current game state,
 * and other names are loaded as text assets under "AssetGroup/". The generated lists turn the
 * design fields of player characters, enemies and bosses into model, accessory and voice file
 * names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using JsonFx.Json;  // 設定ファイルのリーダー

/// <summary>
/// 表示プロファイル名を使用して、更新をしているプロファイルクラス.
/// </summary>
public class AssetProfiles
{
	public static System.Collections.Generic.Dictionary<string, string> profileDictionary;

	/// <summary>
	/// Target of JSON deserialization in LoadProfiles; the field names are the keys read from the
	/// file.
	/// </summary>
	[Serializable]
	public class Profile
	{
		public int maxElemental;
		public int maxPublicRaid;
		public int[] maxMissionQuest;

		public void AssetGroupAll()
		{
		}

		public void Dump()
		{
			string tmp = string.Empty;
			foreach (int q in maxMissionQuest) {
				tmp += q + ",";
			}
		}
	}

	public static Profile profile = null;
	private static Dictionary<string, string> profiles = new Dictionary<string, string>();

	/// <summary>
	/// These read profile without a null check, so LoadProfiles must have run first.
	/// </summary>
	public static int MaxElemental
	{
		get {
			return profile.maxElemental;
		}
	}

	public static int MaxPublicRaid
	{
		get {
			return profile.maxPublicRaid;
		}
	}

	/// <summary>
	/// ダウンロード情報のProfile読込
	/// </summary>
	public static void LoadProfiles()
	{
		// The JSON is parsed once, and later calls keep the first result.
		if (profile != null) {
			return;
		}

		string key = "AssetGroup/_DownloadInfo.json";

		TextAsset textAsset = UnityEngine.Resources.Load(key) as TextAsset;

		// Leading whitespace is trimmed before parsing, and the asset is unloaded once its text
		// has been deserialized into profile.
		profile = JsonFx.Json.JsonReader.Deserialize<Profile>(textAsset.text.TrimStart());

		UnityEngine.Resources.UnloadAsset(textAsset);
	}

	/// <summary>
	/// 指定したプロファイルをダウンロードして登録
	/// </summary>
	/// <param name="profile">プロファイル名.</param>
	/// <returns>プロファイルをダウンロードするコルーチン.</returns>
	public static IEnumerator LoadProfile(string profile)
	{
		// The profile name is appended to a fixed server path without escaping.
		string url = "http://203.0.113.209/resource/beta/" + profile;

		WWW www = new WWW(url);
		yield return www;

		// Dictionary.Add throws if the same profile is loaded twice. Nothing is stored when
		// the request failed.
		if (!string.IsNullOrEmpty(www.error)) {
			Debug.LogError("LoadProfile failed: " + profile + " : " + www.error);
			yield break;
		}

		// Text is stored under the name given. GetProfileOne only looks names up here when they
		// start with '@'.
		profiles.Add(profile, www.text);
	}

	/// <summary>
	/// プロファイルのダウンローダー.
	/// </summary>
	/// <returns>プロファイルのダウンロードを行うコルーチン.</returns>
	public static IEnumerator DownloadProfiles()
	{
		yield break;
	}

	/// <summary>
	/// プロファイルを展開して取得
	/// </summary>
	public static string GetProfile(string profile)
	{
		return GetProfile(profile, 0);
	}

	/// <summary>
	/// プロファイルを展開して取得.
	/// </summary>
	/// <param name="profile">プロファイル名.</param>
	/// <param name="depth">@include の展開の深さ.</param>
	/// <returns>展開したプロファイルの内容.</returns>
	public static string GetProfile(string profile, int depth)
	{
		// The depth limit stops runaway expansion. Top-level text is depth 0, includes up to depth
		// 10 are expanded, and deeper ones, such as a profile that includes itself, contribute
		// nothing.
		if (depth > 10) {
			return string.Empty;
		}

		string text = GetProfileOne(profile);
		// Each expansion is wrapped in marker lines such as "# 0 < Name" and "# 0 > Name". They
		// start with '#', so reparsing the result would skip them.
		string result = "# " + depth + " < " + profile + "\n";

		// Each line is split on spaces; "@include X" splices in X's expansion, and other lines are
		// rejoined with single spaces.
		foreach (string[] args in CSVReader.Parser(text, " ".ToCharArray(), CSVReader.Options.None)) {
			if (args[0].StartsWith("#")) {
				continue;
			}

			if (args[0] == "@include") {
				result += GetProfile(args[1], depth + 1);
			} else {
				result += string.Join(" ", args) + "\n";
			}
		}

		result += "# " + depth + " > " + profile + "\n";
		return result;
	}

	/// <summary>
	/// プロファイル1件分の内容を取得.
	/// </summary>
	/// <returns>プロファイルの内容.</returns>
	/// <param name="profile">プロファイル名.</param>
	public static string GetProfileOne(string profile)
	{
		// The first character is read, so the name must be non-empty. A '@' name that LoadProfile
		// has not stored throws from the dictionary indexer.
		if (profile[0] == '@') {
			return profiles[profile];
		}

		if (profile == "[Characters]") {
			return GetProfileCharacters();
		}

		if (profile == "[Field]") {
			return GetProfileField();
		}

		if (profile == "[MapTest]") {
			return GetProfileTestMap();
		}

		if (profile == "[HissatsuEffect]") {
			return GetProfileHissatsuEffect();
		}

		string key = "AssetGroup/" + profile;

		TextAsset textAsset = UnityEngine.Resources.Load(key) as TextAsset;
		// A missing text asset yields an empty profile rather than an error.
		if (textAsset == null) {
			return string.Empty;
		}

		string result = (string)textAsset.text.Clone();
		UnityEngine.Resources.UnloadAsset(textAsset);

		return result;
	}

	/// <summary>
	/// ゲーム中に使用キャラクターのプロファイル取得
	/// </summary>
	/// <returns>使用キャラクターのプロファイル取得</returns>
	public static string GetProfileCharacters()
	{
		// Without user status or deck data, the list falls back to including the DefaultCharacter
		// profile.
		if (Mirabex.Data.UserStatus == null ||
		    Mirabex.Data.UserDeck == null) {
			return "@include DefaultCharacter";
		}

		string result = string.Empty;

		// 表示するキャラクター名のパック
		CharacterParam[] currentCharacterParams = null;

		// In network multiplay, four slots are filled from the player list, and slots beyond the
		// number of players stay null and are skipped below.
		if (Toolbox.PhotonConnector.IsMultiplay) {
			System.Collections.Generic.List<Character> playerCharas = Mirabex.Data.NetworkMultiPlay.PlayerCharacters.Select((NtPlayer pc) => {
				return pc.GetCharacter();
			}).ToList();

			currentCharacterParams = new CharacterParam[4];

			for (int i = 0; i<4; i++) {
				if (playerCharas.Count>i) {
					currentCharacterParams[i] = Mirabex.Data.Static.CharacterParamList.List[(CharaId)playerCharas[i].CharaId];
				}
			}
		} else if (Toolbox.BlueToothConnector.IsMultiplay) {
			MultiPlay multi = Mirabex.Data.Multiplay;

			System.Collections.Generic.List<Character> Choose = multi.MultiCharacters;

			// The local multiplay branch reads exactly four chosen characters, so MultiCharacters
			// must hold at least four.
			currentCharacterParams = new CharacterParam[4];

			currentCharacterParams[0] = Mirabex.Data.Static.CharacterParamList.List[(CharaId)Choose[0].CharaId];
			currentCharacterParams[1] = Mirabex.Data.Static.CharacterParamList.List[(CharaId)Choose[1].CharaId];
			currentCharacterParams[2] = Mirabex.Data.Static.CharacterParamList.List[(CharaId)Choose[2].CharaId];
			currentCharacterParams[3] = Mirabex.Data.Static.CharacterParamList.List[(CharaId)Choose[3].CharaId];
		} else {
			// Solo play uses the three characters of the deck selected in the user status.
			currentCharacterParams = new CharacterParam[3];

			currentCharacterParams[0] = Mirabex.Data.Static.CharacterParamList.List[(CharaId)Mirabex.Data.UserDeck.get((DeckId)Mirabex.Data.UserStatus.UsingDeckId).DeckFirstCharacter.CharaId];
			currentCharacterParams[1] = Mirabex.Data.Static.CharacterParamList.List[(CharaId)Mirabex.Data.UserDeck.get((DeckId)Mirabex.Data.UserStatus.UsingDeckId).DeckSecondCharacter.CharaId];
			currentCharacterParams[2] = Mirabex.Data.Static.CharacterParamList.List[(CharaId)Mirabex.Data.UserDeck.get((DeckId)Mirabex.Data.UserStatus.UsingDeckId).DeckThirdCharacter.CharaId];
		}

		for (int i = 0; i<currentCharacterParams.Length; i++) {
			if (currentCharacterParams[i] == null) {
				continue;
			}

			result += GetProfileCharacter(currentCharacterParams[i]);
		}

		// 追加用キャラにプロファイル取得
		if (TutorialManager.GetInstance().IsTutorialQuest()) {
			var chara = Mirabex.Data.Static.CharacterParamList.List[TutorialManager.GetInstance().Chara4thId];
			result += GetProfileCharacter(chara);
		}

		// 助っ人NPC
		if (Mirabex.Data.UserStatus.SelectHelper != null) {
			var chara = Mirabex.Data.Static.CharacterParamList.List[(CharaId)Mirabex.Data.UserStatus.SelectHelper.Character.CharaId];
			result += GetProfileCharacter(chara);
		}

		// When play is resumed after an interruption with a helper selected, the helper saved
		// locally is added as well as the current helper.
		if (Mirabex.Data.UserStatus.SelectHelper != null && InterruptionManager.GetInstance().IsInterrupted()) {
			// 割り込みデータから助っ人NPCのキャラIDを取得
			LocalSave localSave = InterruptionManager.GetInstance().LoadLocalData();
			var chara = Mirabex.Data.Static.CharacterParamList.List[(CharaId)localSave.helperCharacterId];
			result += GetProfileCharacter(chara);
		}

		//QuestDataが持ってるIDリストからデータを参照
		System.Collections.Generic.List<EnemyId> enemyIdList = DataConverter.GetInstance().GetEnemyIdList();

		// Entries equal to _invalid are skipped for enemies, bosses and middle bosses alike.
		// Bosses and middle bosses share GetProfileBoss.
		foreach (EnemyId id in enemyIdList) {
			if (id == EnemyId._invalid) {
				continue;
			}

			// 敵の情報にプロファイル取得
			var param = Mirabex.Data.Static.EnemyParamList.List[id];
			result += GetProfileEnemy(param);
		}

		//QuestDataが持ってるIDリストからボスのデータを参照.
		System.Collections.Generic.List<BossId> bossIdList = DataConverter.GetInstance().GetBossIdList();

		foreach (BossId id in bossIdList) {
			if (id == BossId._invalid) {
				continue;
			}

			var param = Mirabex.Data.Static.BossParamList.List[id];
			result += GetProfileBoss(param);
		}

		// 中ボスのプロファイル
		System.Collections.Generic.List<BossId> MiddleBossIdList = DataConverter.GetInstance().GetMiddleBossIdList();

		foreach (BossId id in MiddleBossIdList) {
			if (id == BossId._invalid) {
				continue;
			}

			var param = Mirabex.Data.Static.BossParamList.List[id];
			result += GetProfileBoss(param);
		}

		return result;
	}

	/// <summary>
	/// キャラプロファイルを取得
	/// </summary>
	/// <returns>キャラプロファイルを取得.</returns>
	/// <param name="param">キャラ用パラメーターからプロファイルを取得.</param>
	private static string GetProfileCharacter(CharacterParam param)
	{
		string result = string.Empty;
		// Character, enemy and boss profiles all forward the same nine design fields to
		// GetProfileOneCharacter.
		result += GetProfileOneCharacter(param.DesignSp, param.DesignHead, param.DesignHeadColor, param.DesignSkinColor, param.DesignClothes, param.DesignClothesColor, param.DesignBody, param.DesignAccessory, param.Voice);

		return result;
	}

	/// <summary>
	/// 敵キャラクタ用プロファイルを取得
	/// </summary>
	/// <returns>敵キャラクタ用プロファイルを取得.</returns>
	/// <param name="param">敵キャラ用パラメーターからプロファイルを取得.</param>
	private static string GetProfileEnemy(EnemyParam param)
	{
		string result = string.Empty;
		result += GetProfileOneCharacter(param.DesignSp, param.DesignHead, param.DesignHeadColor, param.DesignSkinColor, param.DesignClothes, param.DesignClothesColor, param.DesignBody, param.DesignAccessory, param.Voice);

		return result;
	}

	/// <summary>
	/// ボス用プロファイルを取得
	/// </summary>
	/// <returns>ボス用プロファイルを取得.</returns>
	/// <param name="param">ボス用パラメーターからプロファイルを取得.</param>
	private static string GetProfileBoss(BossParam param)
	{
		string result = string.Empty;
		result += GetProfileOneCharacter(param.DesignSp, param.DesignHead, param.DesignHeadColor, param.DesignSkinColor, param.DesignClothes, param.DesignClothesColor, param.DesignBody, param.DesignAccessory, param.Voice);

		return result;
	}

	/// <summary>
	/// キャラクター1体分のプロファイルを取得
	/// </summary>
	/// <returns>キャラクター1体分のプロファイル.</returns>
	/// <param name="designSp">デザイン用情報.</param>
	/// <param name="designHead">デザイン用情報 ヘッド選択情報.</param>
	/// <param name="designHeadColor">デザイン用情報 ヘッド色選択情報.</param>
	/// <param name="designSkinColor">デザイン用情報 肌の色情報.</param>
	/// <param name="designClothes">デザイン用情報 胴体の種類.</param>
	/// <param name="designClothesColor">デザイン用情報 胴体の色情報.</param>
	/// <param name="designBody">デザイン用情報 体型の種類.</param>
	/// <param name="designAccessory">デザイン用情報 アクセサリー.</param>
	/// <param name="voice">ボイス番号.</param>
	private static string GetProfileOneCharacter(int designSp, int designHead, int designHeadColor, int designSkinColor, int designClothes, int designClothesColor, int designBody, int designAccessory, int voice)
	{
		string result = string.Empty;

		// Builds a head line and a body line. For example, head 5 gives "ModelHead" plus the
		// sp-type text plus "05.bytes", and the body line adds the body type only when the design
		// is not an sp type.
		result += string.Format("ModelHead{0}{1:00}.bytes\n",
		                        DataCharacterUtility.CharacterSpType(designSp),
		                        designHead);
		result += string.Format("ModelBody{0}{1:00}{2}.bytes\n",
		                        DataCharacterUtility.CharacterSpType(designSp),
		                        designClothes,
		                        DataCharacterUtility.IsCharacterSpType(designSp) ? string.Empty : DataCharacterUtility.CharacterBodyType(designBody));

		if (DataCharacterUtility.IsDownloadAccessory(designAccessory)) {
			/* キャラ装飾の出力
			 */
			result += string.Format("ModelAccessory{0:00}.bytes\n",
			                        DataCharacterUtility.DownloadAccessory(designAccessory));
		}

		// Voice 0 or below adds no sound file, and voice 7 gives "SoundBattleCh07.se".
		if (voice > 0) {
			result += string.Format("SoundBattleCh{0:00}.se\n", voice);
		}

		return result;
	}

	/// <summary>
	/// フィールドプロファイルを取得
	/// </summary>
	/// <returns>フィールドプロファイルを取得.</returns>
	public static string GetProfileField()
	{
		// The fallback "Field01_1.bytes" is used when no quest is selected or the quest's FieldId
		// is empty; unlike the generated line, the fallback has no trailing newline.
		if (Mirabex.Data.SelectQuestInfo == null) {
			return "Field01_1.bytes";
		}

		if (DataConverter.GetInstance().GetQuestParamUnit().FieldId == string.Empty) {
			return "Field01_1.bytes";
		} else {
			string result = string.Empty;
			result = string.Format("Field{0}.bytes\n",
			                       DataConverter.GetInstance().GetQuestParamUnit().FieldId);

			return result;
		}
	}

	/// <summary>
	/// 必殺技エフェクトプロファイルを取得
	/// </summary>
	/// <returns>必殺技エフェクトプロファイルを取得.</returns>
	public static string GetProfileHissatsuEffect()
	{
		// A fixed list of effect file lines that does not depend on game state.
		string result = string.Empty;

		result += "SpEffect0200.bytes\n";
		result += "SpEffect0201.bytes\n";
		result += "SpEffect0202.bytes\n";
		result += "SpEffect0203.bytes\n";
		result += "SpEffect0204.bytes\n";

		result += "SpEffect0205.bytes\n";
		result += "SpEffect0206.bytes\n";
		result += "SpEffect0207.bytes\n";
		result += "SpEffect0208.bytes\n";
		result += "SpEffect0209.bytes\n";

		result += "SpEffect0500.bytes\n";
		result += "SpEffect0501.bytes\n";
		result += "SpEffect0502.bytes\n";
		result += "SpEffect0503.bytes\n";
		result += "SpEffect0504.bytes\n";

		result += "SpEffect0500.bytes\n";
		result += "SpEffect0501.bytes\n";
		result += "SpEffect0502.bytes\n";
		result += "SpEffect0503.bytes\n";
		result += "SpEffect0504.bytes\n";

		result += "SpEffect0505.bytes\n";
		result += "SpEffect0506.bytes\n";

		return result;
	}

	/// <summary>
	/// テスト用マップのプロファイルを取得
	/// </summary>
	/// <returns>テスト用マップのプロファイルを取得.</returns>
	public static string GetProfileTestMap()
	{
		// Both the debug map number and the map type must be positive, otherwise the default field
		// is used. For example, number 3 with type 2 gives "Field03_2.bytes", or
		// "Koukou03_2.bytes" when the Koukou test flag is set.
		if (Toolbox.DebugManager.MapTestNumber<=0) {
			return "Field01_1.bytes";
		}

		if (Toolbox.DebugManager.MapTestType<=0) {
			return "Field01_1.bytes";
		} else {
			string result = string.Empty;

			if (Toolbox.DebugManager.IsKoukouTest) {
				result = string.Format("Koukou{0:00}_{1}.bytes\n",
				                       Toolbox.DebugManager.MapTestNumber,
				                       Toolbox.DebugManager.MapTestType);
			} else {
				result = string.Format("Field{0:00}_{1}.bytes\n",
				                       Toolbox.DebugManager.MapTestNumber,
				                       Toolbox.DebugManager.MapTestType);
			}

			return result;
		}
	}
}
