using UnityEngine;

/// <summary>
/// 利用サンプルを表すクラスです
/// 通常のスクリプトでは利用できないと思います
/// </summary>
public class SampleCode
{

	/// <summary>
	/// SampleManager利用例
	/// ManagerはAwake終了時に生成されることを確認してから利用すること
	/// </summary>
	public System.Collections.IEnumerator Sample ()
	{
		//Managerの生成を待つ
		while(Toolbox.SampleManager == null) {
			// Waits one frame and checks again until the manager has registered.
			yield return 0;
		}

		//SamleManagerの取得ができた後
		Toolbox.SampleManager.Hello();
	}
}
