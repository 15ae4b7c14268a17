using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バトルで共通して利用する定数.
/// </summary>
public class GameConst {
	/// <summary>
	/// Deltaは，コントローラー(FullDegControl)の仕様上、コントロールのボタンを押し続けてから実際にオブジェクトが動作を始めるまでに必要な時間 [s]
	/// </summary>
	public static double Delta = 0.009; // [s]
	/// <summary>
	/// レイの長さ (m)
	/// </summary>
	public static double RayLength = 50.0; // [m]
	/// <summary>
	/// 反射したレイの長さ
	/// </summary>
	public static double ReflectRayLength = 3.0;
	/// <summary>
	/// 一コマの反射の分解数 (分子)
	/// </summary>
	public static double DividePerFrame = 30.0;
	/// <summary>
	/// プレイヤーの半径[m]
	/// </summary>
	public static double PlayerRadius = 0.3;
	/// <summary>
	/// 敵の攻撃の球体半径[m]
	/// </summary>
	public static double EnemyBulletRadius = 0.3;
	/// <summary>
	/// マップに存在できるアイテムの最大数
	/// </summary>
	public static int MaxItemNum = 5;
	/// <summary>
	/// 重ね合わせを考慮する半径
	/// </summary>
	public static double ItemOverlapRange = 0.5;
	/// <summary>
	/// スポーンするアイテムが重複する確率　10%
	/// </summary>
	public static int[] SpawnItemNum = {90, 10};
	/// <summary>
	/// アイテムの半径[m]
	/// </summary>
	public static double ItemRadius = 0.3;
	/// <summary>
	/// カメラコントロールの通常位置
	/// </summary>
	public static Vector3 CameraNormalPosition = new Vector3(0.0f, 5.0f, 14.0f);
	/// <summary>
	/// カメラコントロールの通常回転
	/// </summary>
	public static Quaternion CameraNormalRotation = new Quaternion(0.0f, 1.0f, -0.2f, 0.0f);
	/// <summary>
	/// カメラコントロール反射位置
	/// </summary>
	public static Vector3 CameraOverlookPosition = new Vector3(0.0f, 10.5f, 15.0f);
	/// <summary>
	/// カメラコントロール反射回転
	/// </summary>
	public static Quaternion CameraOverlookRotation = new Quaternion(0.0f, 0.9f, -0.3f, 0.0f);

	/// <summary>
	/// カメラコントロール必殺補間位置
	/// </summary>
	public static Vector3 CameraOverlookPosition2 = new Vector3(0.0f, 18.16f, 13.81f);

	/// <summary>
	/// カメラコントロール必殺補間回転
	/// </summary>
	public static Vector3 CameraOverlookRotation2 = new Vector3(54.58f, 180.0f, 0.0f);

	/// <summary>
	/// ランゲームでの開始位置になるz軸（ここには移動しないので実は適当でよい）
	/// </summary>
	public static double runStartZ = 4.0; // [m]
	/// <summary>
	/// ランゲームでのキャラのスピード（固定）
	/// </summary>
	public static double runSpeed = 2.5; // [m/s]
	/// <summary>
	/// LoopGaugeControlの最大数
	/// </summary>
	public static int MaxKiaiGaugeLen = 20;
	/// <summary>
	/// 弾道判定の回数.
	/// </summary>
	public static int GuideAvailableNum = 2;

	/// <summary>
	/// 重力が働いて落下するスピード.
	/// </summary>
	public static double GravityDownSpeed = 150.0;

	/// <summary>
	/// 敵の連続攻撃の間隔.
	/// </summary>
	public static float EnemyAttackSpan = 0.4f;

	/// <summary>
	/// 爆発する球の当たり判定の半径.長さ.
	/// </summary>
	public static double ExplosionRadius = 1.5;

	/// <summary>
	/// オート機能フラグ.
	/// </summary>
	public static bool IsAutoMode = false;

	/// <summary>
	/// 必殺スキルのモーションデータ名.
	/// </summary>
	public static List<string> EspecialSkillMotionName = new List<string>() {
		"0604_000", "0605_000"
	};

	/// <summary>
	/// エネミー名.
	/// </summary>
	public static string EnemyNamePrefix = "Zako";

	/// <summary>
	/// フィールドに置いてあるシールド名.
	/// </summary>
	public static string ShieldNamePrefix = "Shield";
}
