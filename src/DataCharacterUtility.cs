/*
 * Static helpers that turn appearance ids into asset bundle names and motion ids. Head and body
 * names combine a sprite type prefix, two-digit part ids, a skin color letter, an accessory number
 * or body letter, and a two-digit color. The ICloneable overloads dispatch on CharacterParam,
 * EnemyParam or BossParam and return an empty string for anything else. Motion helpers pad numbers
 * to four digits. Their random picks come from one lazily seeded shared generator.
 */
using UnityEngine;
using JsonFx.Json;
using static Mirabex.Data;


public class DataCharacterUtility
{
	/// <summary>
	/// The generator is created on the first Rand call and reused by every later random pick.
	/// </summary>
	private static EzRandom ezRandom = null;

	private static int Rand()
	{
		if (ezRandom == null) {
			ezRandom = new EzRandom();
			// The seed is Time.time truncated to whole seconds, so 12.7 seconds seeds 12. The seed
			// is set only once.
			ezRandom.SetSeed((int)Time.time);
		}
		return ezRandom.Next();
	}

	public static bool IsCharacterSpType(int spType)
	{
		return spType == (int)global::CharacterSpType.SP;
	}

	public static string CharacterSpType(int spType)
	{
		// Only the SP value yields a prefix. Any other id adds nothing to the bundle name.
		return IsCharacterSpType(spType) ? global::CharacterSpType.SP.ToString() : string.Empty;
	}

	public static string CharacterBodyType(int bodyType)
	{
		// Any value other than Type_A, including unknown ones, maps to "B".
		return bodyType == (int)global::CharacterBodyType.Type_A ? "A" : "B";
	}

	public static string CharacterSkinColor(int skinColor)
	{
		// O is the fallback for every id that is neither W nor B.
		string color = global::CharacterSkinColor.O.ToString();
		switch (skinColor) {
			case (int)global::CharacterSkinColor.W:
				color = global::CharacterSkinColor.W.ToString();
				break;
			case (int)global::CharacterSkinColor.B:
				color = global::CharacterSkinColor.B.ToString();
				break;
			default:
				color = global::CharacterSkinColor.O.ToString();
				break;
		}

		return color;
	}

	/// <summary>
	/// アクセサリーがダウンロード式かどうか
	/// </summary>
	/// <param name="accessory">アクセサリID</param>
	/// <returns>ダウンロードならtrue</returns>
	public static bool IsDownloadAccessory(int accessory)
	{
		// Exactly two accessory ids count as downloadable. These are the same two cases that
		// DownloadAccessory maps.
		switch (accessory) {
			case (int)CharacterAccessory.A_Umimitsuge_Haye:
			case (int)CharacterAccessory.D_AFT_Norimaki:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// アクセサリーのダウンロードを読み込むID
	/// </summary>
	/// <param name="accessory">アクセサリID</param>
	/// <returns>接下記0:ダウンロードでない 1,2:ダウンロードのアクセサリーID</returns>
	public static int DownloadAccessory(int accessory)
	{
		switch (accessory) {
			case (int)CharacterAccessory.A_Umimitsuge_Haye: // 海蜜蜂はーや
				return (int)HaeTokoTaba_HaA.Head;
			case (int)CharacterAccessory.D_AFT_Norimaki:
				return (int)HaeTokoTaba_HaD.Head;
			default:
				return (int)CharacterAccessory.None;
		}
	}

	public static int TextureAccessory(int accessory)
	{
		// The result is the number placed after the skin color letter in head bundle names.
		// HayeKamen maps to a literal 2, and unlisted ids fall back to CharacterAccessory.None.
		switch (accessory) {
			case (int)CharacterAccessory.C_Streaker:
				return (int)HaeTokoTaba_HaC.Head;
			case (int)CharacterAccessory.HayeKamen:
				return 2;
			default:
				return (int)CharacterAccessory.None;
		}
	}



	public static string GetTextureHeadBundleString(System.ICloneable data)
	{
		string TextueFace = string.Empty;
		// Each branch forwards the same five Design fields. Any other type, or a null argument,
		// leaves the empty string.
		if (data is CharacterParam) {
			CharacterParam param = data as CharacterParam;
			TextueFace = GetTextureHeadBundleString(
				param.DesignSp,
				param.DesignHead,
				param.DesignSkinColor,
				param.DesignAccessory,
				param.DesignHeadColor);
		} else if (data is EnemyParam) {
			EnemyParam param = data as EnemyParam;
			TextueFace = GetTextureHeadBundleString(
				param.DesignSp,
				param.DesignHead,
				param.DesignSkinColor,
				param.DesignAccessory,
				param.DesignHeadColor);
		} else if (data is BossParam) {
			BossParam param = data as BossParam;
			TextueFace = GetTextureHeadBundleString(
				param.DesignSp,
				param.DesignHead,
				param.DesignSkinColor,
				param.DesignAccessory,
				param.DesignHeadColor);
		}

		return TextueFace;
	}

	public static string GetTextureHeadBundleString(int designSp, int designHead, int designSkinColor, int designAccessory, int designHeadColor)
	{
		// Example: an SP sprite type, head 3, skin W, a TextureAccessory result of 0 and head
		// color 5 give "SP03_W0_05". A non-SP sprite type drops the prefix and gives "03_W0_05".
		return string.Format("{0}{1:00}_{2}{3}_{4:00}",
			CharacterSpType(designSp),
			designHead,
			CharacterSkinColor(designSkinColor),
			TextureAccessory(designAccessory),
			designHeadColor);
	}

	public static string GetTextureBodyBundleString(System.ICloneable data)
	{
		string TextueBody = string.Empty;
		if (data is CharacterParam) {
			CharacterParam param = data as CharacterParam;
			TextueBody = GetTextureBodyBundleString(
				param.DesignSp,
				param.DesignClothes,
				param.DesignSkinColor,
				param.DesignBody,
				param.DesignClothesColor);
		} else if (data is EnemyParam) {
			EnemyParam param = data as EnemyParam;
			TextueBody = GetTextureBodyBundleString(
				param.DesignSp,
				param.DesignClothes,
				param.DesignSkinColor,
				param.DesignBody,
				param.DesignClothesColor);
		} else if (data is BossParam) {
			BossParam param = data as BossParam;
			TextueBody = GetTextureBodyBundleString(
				param.DesignSp,
				param.DesignClothes,
				param.DesignSkinColor,
				param.DesignBody,
				param.DesignClothesColor);
		}

		return TextueBody;
	}

	public static string GetTextureBodyBundleString(int designSp, int designClothes, int designSkinColor, int designBody, int designClothesColor)
	{
		// Unlike head names, there is no underscore before the color. For example, a non-SP type
		// with clothes 7, skin O, body Type_A and clothes color 2 gives "07_OA02".
		return string.Format("{0}{1:00}_{2}{3}{4:00}",
			CharacterSpType(designSp),
			designClothes,
			CharacterSkinColor(designSkinColor),
			CharacterBodyType(designBody),
			designClothesColor);
	}


	public static string GetCharacterWinMotion()
	{
		//3パターンぐらい
		int index = Rand() % 3;
		return string.Format("{0:0000}", 300 + index);
	}

	public static string GetBossAngerIdleMotion(int angerType)
	{
		//専用のIdle2モーション。キャラクター種族で変わる
		int index = 50 + (angerType - 1);
		return string.Format("{0:0000}", index);
	}

	public static string GetBossAngerMotion()
	{
		//3パターンぐらい
		int index = 55 + Rand() % 3;
		return string.Format("{0:0000}", index);
	}
}
