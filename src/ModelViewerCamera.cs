/*
 * Runs an orbit camera for the model viewer that circles a point from a serialized list, driven by
 * the mouse wheel and touch gestures, and spins by itself after a period without input. Each
 * frame, Update places the camera at the point plus a drag offset, applies rotation from the
 * gesture callbacks, and moves it along its local z axis by dist. It then clamps dist and height
 * to the point's limits and can face the point. Gesture handlers only store speeds and reset the
 * idle timer; Update uses them and clears them. A two-finger charge toggles the viewer camera,
 * switching the current camera and subscribing or unsubscribing the other gesture handlers.
 */
using UnityEngine;

[System.Serializable]
public class tDebugPoint
{
	public string point_name;			//カメラが見るポイントの名前。
	public Vector3 center;				//カメラが見るポイント。
	public float start_distance;		//初期距離。
	public Vector3 start_rotate;		//初期回転値。
	public Vector2 distance_limit;		//移動可能距離制限。
	public Vector3 y_limit;				//移動可能上下距離制限。
	public tDebugPoint()
	{
		point_name = string.Empty;
		center = Vector3.zero;
		distance_limit = Vector2.zero;
		// The Vector2 converts to a Vector3 with z set to 0; only x and y of y_limit are read.
		y_limit = Vector2.zero;
		start_distance = 0.0f;
		start_rotate = Vector3.zero;
	}
	/// <summary>
	/// Each access creates a new instance, so the array entries are separate objects.
	/// </summary>
	static public tDebugPoint zero
	{
		get{ return new tDebugPoint(); }
	}
}
//==============================================================================
//    コントローラではマウスホイール、ドラッグ&ドロップでカメラ制御。
//    マウス操作禁止後、コードと座標配列でカメラ制御。
//==============================================================================
public class ModelViewerCamera : MonoBehaviour {
	public bool is_startup_;					//起動しているか。
	public bool is_auto_rotate_;				//オートで回転をするか。
	public bool is_rotate_;						//回転をするか。
	public bool UsePerformanceButton = true;
	public float camera_rotate_speed_ = 5.0f;	//自動で回る速度。
	public float camera_wait_sec_ = 10.0f;		//自動で回るための待機時間。
	/// <summary>
	/// center_number_ is only ever set to 0 here, so the camera uses only the first point.
	/// </summary>
	public tDebugPoint[] debug_points_ = new tDebugPoint[]{ tDebugPoint.zero, tDebugPoint.zero, tDebugPoint.zero };
	public float orbit_speed_modifier_ = 1.0f;	//回る速度の修正値。
	public float zoom_speed_modifier_ = 5.0f;	//ズームの速度の修正値。
	public float rotate_speed_modifier_ = 1.0f;	//ロールの速度の修正値。
	private bool is_update_ = true;				//Updateの中身を止めるためのフラグ。
	/// <summary>
	/// Static, so the value is shared by every instance through DebugButtonEnable.
	/// </summary>
	private static bool button_enable_ = true;	//デバッグボタンを使えるかどうか。
	private Vector3 center_offset_;				//ドラッグしたときの中心座標のオフセット。
	/// <summary>
	/// The camera's offset along its local z axis from the point. A negative value places it behind
	/// the point relative to the direction it faces.
	/// </summary>
	public float dist;							//元から左右に動くパラメータだったため、それを流用。
	private Camera camera_back_;				//起動していないときに使う予備のカメラ。
	private float camera_rotate_speed_add_;		//自動回転速度の初期化用。
	private float camera_wait_;					//オートで回るためのウェイト時間入れ。
	private int center_number_;					//配列のカメラが見たいポイントの番号。
	private int center_type_;
	private Vector2 orbit_speed_;				//カメラが回るスピード。
	private float rotate_speed_;				//カメラ自体の回転。
	private float zoom_speed_;					//ズームする速さ。
	/// <summary>
	/// Used in place of the point's start distance when ModelViewerUtil.IsLastBoss() is true.
	/// </summary>
	private readonly float lassBossResetDistance = -100.0f;	//ラスボスまで行った時のリセット距離。

	public static bool DebugButtonEnable
	{
		get{ return button_enable_; }
		set{ button_enable_ = value; }
	}

	void Awake(){
		if (!is_startup_) {
			// The camera stays off until a two-finger charge starts the viewer.
			camera.enabled = false;
		}
		camera_rotate_speed_add_ = camera_rotate_speed_;	//回転初期値入れ。
		camera_wait_ = 0.0f;								//待機時間初期化。
		center_number_ = 0;									//中心座標の番号初期化。
		dist = debug_points_[ center_number_ ].start_distance;							//開始距離設定。
		transform.rotation = Quaternion.Euler( debug_points_[ center_number_ ].start_rotate );	//開始角度設定。
		center_offset_ = Vector3.zero;							//ドラッグの初期位置。
	}
	void Start(){
	}
	//! カメラの回りを止める
	public void StopAutoRotate()
	{
		// is_update_ stops all of Update, so manual zoom and orbit stop too, not only the
		// automatic spin.
		is_update_ = false;
		camera_wait_ = 0.0f;
	}
	//! カメラのセンター設定
	public void ResetCenter()
	{
		center_number_ = 0;
		Reset();
	}
	//! カメラの回りを始める
	public void StartAutoRotate()
	{
		is_update_ = true;
		camera_wait_ = 0.0f;
	}
	//!カメラ位置の初期化
	public void Reset(){
		orbit_speed_ = Vector2.zero;						//回る速度初期化。
		rotate_speed_ = 0.0f;								//カメラ自体の回転初期化。
		zoom_speed_ = 0.0f;									//ズーム初期化。
		if( ModelViewerUtil.IsLastBoss() )
		{
			dist = lassBossResetDistance;
		}
		else
		{
			dist = debug_points_[ center_number_ ].start_distance;								//開始距離設定。
		}
		transform.rotation = Quaternion.Euler( debug_points_[ center_number_ ].start_rotate );	//開始角度設定。
		center_offset_ = Vector3.zero;							//ドラッグの初期位置。
		
		//モデルビューワーカメラのパラメータをリセットしてほしいとの事で入れた。
		GameObject objForMap = GameObject.Find( "ModelForMapViewer(Clone)" );
		// Also has the map viewer model, if present, rerun its CameraSet handler.
		if( objForMap != null )
		{
			objForMap.SendMessage( "CameraSet" );
		}
	}
	public void OnEnable()
	{
		if( is_startup_ )
		{
			OnViewerEnable();
		}
		// The charge handler is subscribed whenever the component is enabled, so the toggle works
		// while the viewer is off; the other handlers join only once started.
		Gesture.onMFChargeEndE += OnMFChargeEnd;
	}
	//! 起動中だったらこの処理を実行する。(変数でコントロール)
	public void OnViewerEnable()
	{
		Gesture.onDraggingE += OnDragging;
		Gesture.onRotateE += OnRotate;
		Gesture.onPinchE += OnPinch;
		Gesture.onMFDraggingE += OnMFDragging;
	}
	public void OnDisable()
	{
		if( is_startup_ )
		{
			OnViewerDisable();
		}
		Gesture.onMFChargeEndE -= OnMFChargeEnd;
	}
	//! 起動中だったらこの処理を実行する。(変数でコントロール)
	public void OnViewerDisable()
	{
		Gesture.onDraggingE -= OnDragging;
		Gesture.onRotateE -= OnRotate;
		Gesture.onPinchE -= OnPinch;
		Gesture.onMFDraggingE -= OnMFDragging;
	}
	//!-----------------------------------------------
	//! マウスホイールでズーム
	//!-----------------------------------------------
	void MouseWheel(){
		// The scroll value is negated and scaled. For example, a scroll of 0.1 gives -5, and with
		// the default modifier of 5, zoom_speed_ rises by 25.
		float mouseWheel = -Input.GetAxis("Mouse ScrollWheel") * 50.0f;
		
		if ( mouseWheel != 0.0f ){
			camera_wait_ = 0.0f;
		}
		zoom_speed_ -= mouseWheel * zoom_speed_modifier_;
	}
	void WinKeyBoad()
	{
	}
	void Update(){
		if( !is_update_ ) return;
		
		MouseWheel();
		
		WinKeyBoad();
		
		//カメラの自動回転をさせないにチェックが入っていないならマウスを動かしてなくても回転。
		if( is_auto_rotate_ )
		{
			// The idle timer grows only with auto rotation on; any input resets it to 0.
			camera_wait_ += Time.deltaTime;
		}
		// After camera_wait_sec_ seconds idle, the camera yaws around the point at
		// camera_rotate_speed_ degrees per second. This path ignores the drag offset and the dist
		// limits.
		if( camera_wait_sec_ < camera_wait_ )
		{
			camera_rotate_speed_add_ = camera_rotate_speed_;
			
			//カメラの中心をポイントの位置にする。
			transform.position = debug_points_[ center_number_ ].center;
			// Setting the position to the point, rotating, and then moving along the new local z
			// axis produces the orbit.
			transform.rotation *= Quaternion.Euler( 0.0f, Time.deltaTime * camera_rotate_speed_add_ , 0.0f );
			transform.position = transform.TransformPoint( 0.0f, 0.0f, dist );
		}
		else
		{
			//! 左右のカメラ制御
			dist += Time.deltaTime * zoom_speed_ * 0.01f;
			
			//移動距離制限
			float min_z = debug_points_[ center_number_ ].distance_limit.x < debug_points_[ center_number_ ].distance_limit.y ?
							debug_points_[ center_number_ ].distance_limit.x : 
							debug_points_[ center_number_ ].distance_limit.y;
			// For example, limits (-2, -10) clamp dist to [-10, -2]. The default all-zero limits
			// hold dist at 0.
			float max_z =  debug_points_[ center_number_ ].distance_limit.x > debug_points_[ center_number_ ].distance_limit.y ?
							debug_points_[ center_number_ ].distance_limit.x : 
							debug_points_[ center_number_ ].distance_limit.y;
			// The zoom speed is scaled by 0.01 per second. For example, a speed of 25 over a 0.016
			// s frame adds 0.004 to dist.
			dist = Mathf.Clamp( dist , min_z, max_z );
			
			//カメラの中心をポイントの位置にする。
			transform.position = debug_points_[ center_number_ ].center + center_offset_ ;			//ドラッグで動いた位置を更新。
			// Vertical drag pitches, horizontal drag yaws, and the rotate gesture rolls.
			transform.rotation *= Quaternion.Euler( -orbit_speed_.y, orbit_speed_.x, rotate_speed_ );
			transform.position = transform.TransformPoint( 0.0f, 0.0f, dist );

			// The zoom speed decays by 4 × deltaTime each frame. For example, at 0.016 s it keeps
			// 93.6% of its value.
			zoom_speed_ *= 1.0f - ( Time.deltaTime * 4.0f );	//値を崩している。
			
			// Orbit and roll apply for one frame only, so they act only while gesture events keep
			// arriving.
			orbit_speed_ = Vector2.zero;						//回る速度初期化。
			rotate_speed_ = 0.0f;								//カメラ自体の回転初期化。
		}
		//高さ制限
		if( transform.position.y < debug_points_[ center_number_ ].y_limit.x ||
			debug_points_[ center_number_ ].y_limit.y < transform.position.y )
		{
			//移動距離制限
			float min_y = debug_points_[ center_number_ ].y_limit.x < debug_points_[ center_number_ ].y_limit.y ?
							debug_points_[ center_number_ ].y_limit.x : 
							debug_points_[ center_number_ ].y_limit.y;
			// The height is clamped only when it leaves the range; the bounds are ordered the same
			// way as the distance limits.
			float max_y =  debug_points_[ center_number_ ].y_limit.x > debug_points_[ center_number_ ].y_limit.y ?
							debug_points_[ center_number_ ].y_limit.x : 
							debug_points_[ center_number_ ].y_limit.y;
			
			float y = Mathf.Clamp( transform.position.y , min_y, max_y );
			transform.position = new Vector3( transform.position.x, y, transform.position.z );
		}
		// When is_rotate_ is off, LookAt sets the rotation every frame, overriding any roll.
		if( !is_rotate_ )
		{
			transform.LookAt( debug_points_[ center_number_ ].center + center_offset_ );//カメラの中心座標を見る。
		}
	}
	//! ドラッギング中
	void OnDragging(DragInfo dragInfo)
	{
		camera_wait_ = 0.0f;
		
		// Replaces rather than adds to the orbit speed; Update clears it after one frame.
		orbit_speed_ = dragInfo.delta * orbit_speed_modifier_;
	}
	//! ドラッギング中
	void OnMFDragging(DragInfo dragInfo)
	{
		camera_wait_ = 0.0f;
		
		// Three fingers pan in the local x-z plane; other finger counts pan in local x-y. The
		// offset is kept in world space so Update re-centres on the moved point.
		if( dragInfo.fingerCount == 3 )
		{
			center_offset_ += transform.rotation * new Vector3( Time.deltaTime * dragInfo.delta.x , 0.0f  , Time.deltaTime * dragInfo.delta.y );
			transform.Translate( new Vector3( Time.deltaTime * dragInfo.delta.x , 0.0f , Time.deltaTime * dragInfo.delta.y ) );
		}
		else
		{
			center_offset_ += transform.rotation * new Vector3( Time.deltaTime * dragInfo.delta.x , Time.deltaTime * dragInfo.delta.y , 0.0f );
			transform.Translate( new Vector3( Time.deltaTime * dragInfo.delta.x , Time.deltaTime * dragInfo.delta.y , 0.0f ) );
		}
		//ドラッグの位置の高さがポイントよりも下にいかないように制御。
		float drag_y = debug_points_[ center_number_ ].center.y + center_offset_.y;
		float limit_y = debug_points_[ center_number_ ].y_limit.x < debug_points_[ center_number_ ].y_limit.y ?
						debug_points_[ center_number_ ].y_limit.x : 
						debug_points_[ center_number_ ].y_limit.y;
		// Keeps the target from going below the smaller y limit. For example, with center.y 1,
		// offset -3 and limit 0, drag_y is -2, and the offset rises by 2 to -1.
		if( drag_y < limit_y )	//下に行ってしまう。
		{
			center_offset_.y += limit_y - drag_y;
		}
	}
	//! 回転中
	void OnRotate( RotateInfo RI )
	{
		camera_wait_ = 0.0f;
		
		// Moves 75% of the way from the previous roll speed toward the new gesture value.
		rotate_speed_ = Mathf.Lerp( rotate_speed_, RI.magnitude * rotate_speed_modifier_, 0.75f);
	}
	
	void OnPinch( PinchInfo PI )
	{
		camera_wait_ = 0.0f;
		
		zoom_speed_ -= PI.magnitude * zoom_speed_modifier_;
	}
	
	//! PFChargeTimeを計測(2本指を1秒以上長押しで計測)
    void OnMFChargeEnd( ChargedInfo cInfo )
	{
        // Only a completed charge (percent at least 1) with exactly two fingers toggles the
        // viewer.
        if( cInfo.fingerCount == 2 && cInfo.percent >= 1.0f )
		{
			if( !is_startup_ )
			{
				is_startup_ = true;
				camera.enabled = true;
				// The current main camera is kept so it can be made current again when the viewer
				// is switched off.
				camera_back_ = Camera.main;			//今のカメラを保存。
				Camera.SetupCurrent( camera );		//メインを変更。
				OnViewerEnable();
			}
			else
			{
				is_startup_ = false;
				camera.enabled = false;
				if( camera_back_ != null ){
					Camera.SetupCurrent( camera_back_ );	//メインを変更。
				}
				OnViewerDisable();
			}
		}
		
	}

	//!-----------------------------------------------
	//! OnGUI
	//!-----------------------------------------------
	void OnGUI( )
	{
		//! 無効の時は描画しない
		if( !is_startup_ ) return;
	}
}
