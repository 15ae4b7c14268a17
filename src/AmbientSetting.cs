/*
 * Static helpers that read and write RenderSettings.ambientLight, setting it from a colour, from a
 * light, or from a stored default.
 */
using UnityEngine;


public class AmbientSetting : MonoBehaviour
{
	private static Color defaultAmbient = new Color32(51,51,51,255);

	// 環境光をセット
	public static void SetAmbient(Color ambient)
	{
		RenderSettings.ambientLight = ambient;
	}

	// ライトから環境光をセット
	public static void SetAmbient(Light ambientLight)
	{
		// A null light leaves the current ambient unchanged.
		if (ambientLight == null)
			return;

		SetAmbient(ambientLight.color);
	}

	// デフォルト値にセット
	public static void SetDefault()
	{
		SetAmbient(defaultAmbient);
	}

	// 環境光を返す
	public static Color GetAmbient()
	{
		return RenderSettings.ambientLight;
	}
}
