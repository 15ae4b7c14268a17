using UnityEngine;
using System;

/// <summary>
/// フェードクラス
/// </summary>
public class GarbezaUIFade : MonoBehaviour
{
	/// <summary>
	/// フェード終了時コールバック
	/// </summary>
	private Action		FuncEnd = null;

	//////////////////////
	// 変数
	
	/// <summary>
	/// カラーTweenオブジェクト
	/// </summary>
	private GarbezaUITweenColor 		tw;

	public  GarbezaUITweenColor		TweenColor { get { return tw; } }

	/// <summary>
	/// フェードインかどうか
	/// </summary>
	private bool 			isFadeIn;
	/// <summary>
	/// フェードインかどうか
	/// </summary>
	public bool IsFadein { get { return this.isFadeIn; } }

	/// <summary>
	/// フェード中かどうか
	/// </summary>
	private bool			isFading;
	/// <summary>
	/// フェード中かどうか
	/// </summary>
	public bool IsFading { get { return this.isFading; } }

	/// <summary>
	/// フェードスキップ可能
	/// </summary>
	private bool			isSkip;
	/// <summary>
	/// フェードスキップ可能
	/// </summary>
	public bool IsSkip { get { return this.isSkip; } }

	/// <summary>
	/// フェード色記憶用変数
	/// </summary>
	private Color			fade_color;
	/// <summary>
	/// フェード色記憶用変数
	/// </summary>
	public Color Color { get { return fade_color; } }

	// スキップボタンオブジェクト
	private GameObject		m_button;


	/// <summary>
	/// Awake
	/// </summary>
	void Awake()
	{
		// カラーTweenのゲームオブジェクト取得
		tw = GarbezaUIUtility.GetComponent<GarbezaUITweenColor>( gameObject, true );

		// ボタン下地のコライダーOFF
		this.gameObject.collider.enabled = false;

		// スキップボタンゲームオブジェクト取得
		m_button = GarbezaUIUtility.FindChild( gameObject, "Button" );
		// スキップボタンのコライダーOFF
		m_button.collider.enabled = false;
		
		//////////////////
		// 初期化
		isFadeIn     = false;
		// isFading is cleared in OnFinishd but set nowhere here, so OnTapFader's skip only works
		// if it is set elsewhere.
		isFading     = false;
		isSkip       = false;
		fade_color   = Color.clear;

		// フェード用sprite情報
		UISprite fade_sprite = GarbezaUIUtility.GetComponent<UISprite>(
			GarbezaUIUtility.FindChild( gameObject, "white" ), true );

		// 今からフェードだぞ着色
		fade_sprite.depth = 10;
	}


	/// <summary>
	/// フェード用アニメーション
	/// </summary>
	/// <param name="isIn">フェードインかどうか</param>
	/// <param name="time">フェード時間(単位:秒)</param>
	/// <param name="color">フェード色</param>
	/// <param name="callback">フェード終了時処理</param>
	/// <param name="isSkip">スキップ可能かどうか</param>
	private void Fade( bool isIn, float time,
		Color color, Action callback=null, bool isSkip=false,
		UITweener.Method method = UITweener.Method.Linear )
	{
		Color fromColor, toColor;

		if( isIn )
		{
			fromColor = color;
			// Fade in goes from the opaque colour to alpha 0, which clears the screen; fade out
			// goes the other way.
			toColor = color; toColor.a = 0;
		}
		else
		{
			fromColor = color; fromColor.a = 0;
			toColor = color;
		}

		// Tweenに各値を設定して再生
		tw.duration = time;
		tw.from     = fromColor;
		tw.to       = toColor;
		// The tween is reset to its start before play, so a fade that is cut short restarts from
		// its from-colour.
		tw.ResetToBeginning();
		tw.method   = method;
		tw.Play( true );
		
		// フェード色
		fade_color = color;

		// ボタン下地のコライダーON
		this.gameObject.collider.enabled = true;

		// 処理終了後のデリゲート
		FuncEnd = callback;

		// スキップフラグ
		this.isSkip = isSkip;
		if( this.isSkip == true )
		{
			// スキップボタンのコライダーON
			m_button.collider.enabled = true;
		}
	}


	/// <summary>
	/// フェードイン
	/// </summary>
	/// <param name="time">フェードにかかる時間(単位:秒)</param>
	/// <param name="color">フェードさせる色</param>
	/// <param name="callback">フェード終了時コールバック</param>
	/// <param name="isSkip">スキップ可能かどうか</param>
	public void FadeIn( float time, 
		Color color, Action callback=null, bool isSkip=false,
		UITweener.Method method=UITweener.Method.Linear )
	{
		// isFadeIn is set after Fade, so Fade itself cannot read the new direction.
		Fade( true, time, color, callback, isSkip, method );

		// フェードインに。
		isFadeIn = true;
	}


	/// <summary>
	/// フェードアウト
	/// </summary>
	/// <param name="time">フェードにかかる時間(単位:秒)</param>
	/// <param name="color">フェードさせる色</param>
	/// <param name="callback">フェード終了時コールバック</param>
	/// <param name="isSkip">スキップ可能かどうか</param>
	public void FadeOut( float time, 
		Color color, Action callback=null, bool isSkip=false,
		UITweener.Method method=UITweener.Method.Linear )
	{
		Fade( false, time, color, callback, isSkip, method );

		// フェードアウトに。
		isFadeIn = false;
	}


	/// <summary>
	/// フェードのスキップボタン用
	/// フェード中にボタンを押された時の処理
	/// </summary>
	public void OnTapFader()
	{
		if( isFading == true && isSkip == true ) {
			tw.Skip();
		}
	}

	/// <summary>
	/// Tween内で完了処理後
	/// このメソッド実行してフェードを終了させる
	/// </summary>
	public void OnFinishd()
	{
		// フェードイン終了時はコライダーオフ
		if( isFadeIn == true )
		{
			// After a fade out the colliders stay on, so input stays blocked behind the opaque
			// cover.
			this.gameObject.collider.enabled = false;
			m_button.collider.enabled = false;
		}

		// コールバックがあれば実行
		if( FuncEnd != null )
		{
			FuncEnd();

			// この処理により、Prefabを開放する。
			if( !this.enabled )
			{
				// The component is re-enabled after the callback so that Update can run its
				// cleanup again.
				this.enabled = true;
			}
		}

		// フェード終了
		isFading = false;
	}

	/// <summary>
	/// Update メソッドです。
	/// </summary>
	void Update()
	{
		// フェードイン処理をした場合はフェードインで画面を開ける
		if( isFadeIn && isFading == false )
		{
			// Once a fade in has finished, the component switches itself off until the next fade
			// re-enables it.
			this.gameObject.collider.enabled = false;
			m_button.collider.enabled = false;

			// フェードイン終了後は無活性化
			this.enabled = false;
		}
	}
}
