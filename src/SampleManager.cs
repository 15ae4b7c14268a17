/*
 * Minimal manager that publishes itself as Toolbox.SampleManager in Awake, so code polling that
 * field can call Hello once Awake has run.
 */
using UnityEngine;

/// <summary>
/// サンプル用のフレームワーク
/// 重複して生成されないようにManagerはPrefabを作成＆DontDestoryOnLoad推奨その他は不要
/// </summary>
public class SampleManager : MonoBehaviour,IManager
{
	public SampleManager() {
		
	}

	private void Awake()
	{
		//ツールボックスに詰める
		Toolbox.SampleManager = this;
	}

	private void OnDestroy()
	{
	}

	// 利用しているサンプル
	public void Hello()
	{
	}
}
