/*
 * Runs once on entering the SoftwareReset scene. It clears the static, container and data stores,
 * unloads unused assets, clears the battle and menu audio managers and forces a garbage
 * collection, then lowers the reset flag and loads _Mirabex.
 */
using UnityEngine;

public class SoftwareReset : MonoBehaviour
{
	public GUISkin skin;
	public string text = "最新版";

	void Start()
	{
		//============================================
		//ソフトウェアリセット処理開始
		//============================================

		// 各システム初期化
		AssetBundleHandle.ResetStaticProperty();
		Toolbox.Clear();
		Container.Clear();
		Mirabex.Data.Clear();

		// リソース解放

		Resources.UnloadUnusedAssets();

		// サウンド解放
		BattleAudioManager.Instance.Clear();
		MenuAudioManager.Instance.Clear();

		// 明示的にガベージコレクタを呼び出し
		System.GC.Collect();

		//============================================
		//ソフトウェアリセット処理終了
		//============================================
		MirabexSystem.isSoftwareReset = false;
		// The flag is lowered only after every cleanup call above has returned.
		UnityEngine.Application.LoadLevel("_Mirabex");
	}
}
