/*
 * Animates a guide mesh by scrolling its texture vertically and cycling its tint through a fixed
 * list of seven colours. Both are driven by coroutines that run while the status is Animation.
 * StartAnimation acts only from Idle and StopAnimation only from Animation, so repeated calls
 * neither start duplicate coroutines nor stop twice.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterGuideController : MonoBehaviour
{

	
	/**
	 *  ステータスクラス
	 * */
	public class CharacterGuideStatus
	{
		private CharacterGuideState state;	// <= 現在の状態が入っている変数。
		
		/**
		 *	コンストラクタ
		 * */
		public CharacterGuideStatus ()
		{
			state = CharacterGuideState.Idle;	// <= じっとして待機中。
		}
		
		/**
		 *	ステータスを変更
		 * */
		public void ChangeStatus (CharacterGuideState state)
		{
			this.state = state;
		}
		
		/**
		 *	現ステータスを取得
		 * */
		public CharacterGuideState GetCurrentStatus ()
		{
			return state;
		}
	}

	// 状態の種類。
	public enum CharacterGuideState {
		Idle,					//  待機中
		Animation				//  玉のアニメーション中
	};


	
	/**
	 *	状態が入っている。
	 * */
	CharacterGuideStatus status;
	Vector2 offset;
	int colorIndex;
	List<Color> colorList;


	void Awake()
	{
		status = new CharacterGuideStatus();
		offset = new Vector2(0f, 1f);
		colorIndex = 0;
		colorList = new List<Color>();
		// Colour channels are written as 0–255 values divided by 255 because Unity's Color takes
		// 0–1 floats.
		colorList.Add(new Color(199.0f / 255.0f, 0.0f, 11.0f / 255.0f));
		colorList.Add(new Color(210.0f / 255.0f, 131.0f / 255.0f, 0.0f));
		colorList.Add(new Color(223.0f / 255.0f, 208.0f / 255.0f, 0.0f));
		colorList.Add(new Color(0.0f, 135.0f / 255.0f, 60.0f / 255.0f));
		colorList.Add(new Color(0.0f, 90.0f / 255.0f, 160.0f / 255.0f));
		colorList.Add(new Color(24.0f / 255.0f, 24.0f / 255.0f, 120.0f / 255.0f));
		colorList.Add(new Color(128.0f/ 255.0f, 0.0f, 115.0f / 255.0f));
	}

	// Use this for initialization
	void Start () {
	
	}
	
	/**
	 *  アニメーション開始
	 * */
	void StartAnimation () {
		
		if (status.GetCurrentStatus () == CharacterGuideState.Idle) {
			status.ChangeStatus( CharacterGuideState.Animation );
			// The coroutines are started by name so that StopCoroutine with the same names can
			// stop them.
			StartCoroutine("Animation");
			StartCoroutine("Rainbow");
		}
	}
	
	/**
	 *  アニメーションを終了。
	 * */
	void StopAnimation () {
		if (status.GetCurrentStatus () == CharacterGuideState.Animation) {
			status.ChangeStatus(CharacterGuideState.Idle);
			StopCoroutine("Animation");
			StopCoroutine("Rainbow");
		}
	}
	
	IEnumerator Animation () {

		while(true) {
			// Every 0.05 s the vertical offset drops by 0.1 and jumps back to 1 once it goes below
			// 0, so the texture scrolls in a repeating loop.
			offset.y -= 0.1f;
			if (offset.y < 0f) {
				offset.y = 1f;
			}
			
			MeshRenderer reflectRen = gameObject.GetComponent<MeshRenderer>();
			reflectRen.material.mainTextureOffset = offset;
			
			yield return new WaitForSeconds(0.05f);
		}
	}
	
	IEnumerator Rainbow () {
		
		while(true) {
			MeshRenderer reflectRen = gameObject.GetComponent<MeshRenderer>();
			reflectRen.material.SetColor("_TintColor", colorList[colorIndex]);
			colorIndex++;
			// colorIndex + 1 > Count becomes true once colorIndex reaches 7, so the index wraps
			// after the last colour. StopAnimation does not reset colorIndex, so a restart
			// continues from where it stopped.
			if (colorIndex + 1 > colorList.Count) {
				colorIndex = 0;
			}
			yield return new WaitForSeconds(0.08f);
		}
	}

}
