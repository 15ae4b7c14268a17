/*
 * Carries the target object and the strip success flag to SpecialView.SetPosition, which turns
 * success into camera yaw 15 and failure into 195.
 */
using UnityEngine;

/**
 * 必殺時のカメラ情報を保持するクラス.
 */
public class SpecialCameraBean {
	// 必殺実行対象ゲームオブジェクト.
	private GameObject target;

	// 短冊成功可否.
	private bool tankaSuccess;

	/// <summary>
	/// Both values are stored as given; a null target makes SpecialView skip its update.
	/// </summary>
	public SpecialCameraBean(GameObject target, bool tankaSuccess) {
		this.target = target;
		this.tankaSuccess = tankaSuccess;
	}

	public GameObject Target {
		get {
			return target;
		}
		set {
			target = value;
		}
	}

	public bool TankaSuccess {
		get {
			return tankaSuccess;
		}
		set {
			tankaSuccess = value;
		}
	}
}
