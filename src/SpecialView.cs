using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 必殺カメラビュー.
public class SpecialView : MonoBehaviour {
	/** カメラ.*/
	private GameObject cam;
	/** ステータス.*/
	private CameraStatus status;
	/** カメラ最終Position.*/
	private Vector3 endPosition;
	/** カメラ最終回転値. */
	private Vector3 endRotation;
	/** プレイヤーオブジェクト.*/
	private GameObject player;
	/** 短冊成功可否.*/
	private bool success;

	/** スピード.*/
	private float speed = 5.0f;
	/** 始点補間値.*/
	private float startComp = 3.3f;
	/** 終点補間値.*/
	private float endComp = 2.5f;
	/** 角度補間.*/
	private float angleComp = 30.0f;

	// Use this for initialization
	void Start() {
		// Created in Start, so SetSpecialCameraPosition must not run before this component has
		// started, or SetPosition dereferences a null status.
		status = new CameraStatus();
	}

	// Update is called once per frame
	void Update() {
		// 必殺プレイヤーがいない場合は何もしない.
		if (player == null)
			return;

		// Overlook is the one-shot frame that places the camera; Hold eases it towards the pose
		// Overlook stored.
		CameraState cameraState = status.GetCurrentStatus();

		switch (cameraState) {
			case CameraState.Overlook:
				// 必殺実行カメラ初期位置用変数.
				Vector3 playerForward;
				Vector3 newPlayerForward;
				Vector3 addedVector;

				// 必殺プレイヤーの向きを取得.
				playerForward = player.transform.forward;
				// player を Y 軸回りに回転させた前方ベクトルを取得.
				newPlayerForward = GetNewForward(player);
				// 補間用ベクトルを算出.
				addedVector = (playerForward + newPlayerForward).normalized;
				// 新しい必殺カメラ初期位置を算出.
				Vector3 newPositionCamera = player.transform.position + addedVector * startComp;
				// Height is pinned so the framing does not follow the player's own height.
				newPositionCamera.y = 0.87f;
				// プレイヤーを向く.
				cam.transform.LookAt(player.transform);
				// カメラの回転値を取得して、xだけ書き換える.
				Vector3 newRotCamera = cam.transform.rotation.eulerAngles;
				// The yaw from LookAt is overwritten on the next line, so only the fixed 10 degree
				// pitch survives; the final yaw is 15 on success and 195 on failure.
				Vector3 originRotCamera = new Vector3(10.0f, newRotCamera.y, newRotCamera.z);
				// 成功失敗で向きを変更する.
				originRotCamera = success ? new Vector3(10.0f, 15.0f, 0.0f) : new Vector3(10.0f, 195.0f, 0.0f);

				// POSITION の指定を座標に.
				cam.transform.position = newPositionCamera;
				// ROTATION の指定を Euler 角度へ.
				cam.transform.rotation = Quaternion.Euler(originRotCamera);

				// 固定最終 Position を作成.
				endPosition = player.transform.position + addedVector * endComp;
				// The end pose sits closer along the same direction, 2.5 instead of 3.3 units out,
				// at a pinned height and a slightly steeper pitch.
				endPosition.y = 0.8293f;
				// 固定最終回転値.
				endRotation = new Vector3(11.782f, originRotCamera.y, originRotCamera.z);
				break;
			// Lerp and Slerp run with factor speed * deltaTime, for example 5 * 0.016 = 0.08, so
			// each frame covers about 8% of the remaining gap and the camera approaches the end
			// pose without a fixed arrival time.
			case CameraState.Hold:
				// 開始と終了、経過時間から補間値を算出して 現在の位置 に代入、Vectorの3要素全てを補間する.
				cam.transform.position = Vector3.Lerp(cam.transform.position, endPosition, speed * Time.deltaTime);
				// 開始と終了、経過時間から補間値を算出して 現在の位置 に代入、クウォータニオンを補間する.
				cam.transform.rotation = Quaternion.Slerp(cam.transform.rotation, Quaternion.Euler(endRotation),
						speed * Time.deltaTime);
				break;
		}
	}

	/// <summary>
	/// 特殊カメラに位置情報をセットする.
	/// </summary>
	/// <param name="bean">ビーン.</param>
	public void SetSpecialCameraPosition(SpecialCameraBean bean) {
		// The special camera is looked up once and cached for later calls.
		if (cam == null) {
			// カメラ.
			cam = CameraManager.GetInstance().GetCamera(CameraType.Special);
		}

		StartCoroutine(SetPosition(bean));
	}

	/// <summary>
	/// 特殊ポジションを代入する.
	/// </summary>
	/// <returns>コルーチン.</returns>
	/// <param name="bean">ビーン.</param>
	private IEnumerator SetPosition(SpecialCameraBean bean) {
		// Target and success must be set before Update runs, since Overlook reads both.
		player = bean.Target;
		success = bean.TankaSuccess;

		// 必殺実行カメラポジションへ.
		status.ChangeStatus(CameraState.Overlook);
		// Calling Update directly applies the Overlook frame at once; switching to Hold right
		// after means Unity's own Update calls only ever ease.
		Update();

		status.ChangeStatus(CameraState.Hold);

		yield return 0;
	}

	/// <summary>
	/// プレイヤーを Y 軸回りに angleComp 度回転させたときの前方ベクトルを取得する.
	/// </summary>
	/// <returns>プレイヤーを Y 軸回りに angleComp 度回転させたときの前方ベクトル.</returns>
	/// <param name="player">必殺ゲームオブジェクト.</param>
	private Vector3 GetNewForward(GameObject player) {
		// The player's rotation is briefly turned by angleComp to read its forward vector, then
		// restored, so the net rotation is unchanged.
		Vector3 player45 = Vector3.zero;
		Vector3 rotation = player.transform.rotation.eulerAngles;
		rotation.y += angleComp;

		player.transform.rotation = Quaternion.Euler(rotation);
		player45 = player.transform.forward;

		// Restores the Euler angles read before the turn; this goes through Euler conversion
		// rather than reusing the original quaternion.
		rotation.y -= angleComp;
		player.transform.rotation = Quaternion.Euler(rotation);

		return player45;
	}
}
