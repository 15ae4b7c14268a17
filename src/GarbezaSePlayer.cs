using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// Plays or stops sound effects when the SsSprite's animation frame passes frames recorded in
/// m_commandList.
/// </summary>
public class GarbezaSePlayer : MonoBehaviour
{
	void Awake()
	{
		m_targetSprite = this.GetComponent<SsSprite>();
		if( m_targetSprite != null )
		{
			// Without an SsSprite on the same object, Update does nothing.
			m_init = true;
		}
	}

	// Use this for initialization
	void Start ()
	{
		m_prevFrame = 0f;
	}
	
	// Update is called once per frame
	void Update()
	{
		if( m_init == false ) return;

		// In edit mode the Inspector toggles add a command at the current frame or clear the list,
		// and they act as one-shot buttons.
		if( m_edit )
		{
			if( m_sePlay )
			{
				m_sePlay = false;			// OFF
				SetSeData( m_targetSprite._animeFrame, m_seName, GarbezaSePlayCommand.PLAY );
			}
			if( m_seStop )
			{
				m_seStop = false;			// OFF
				SetSeData( m_targetSprite._animeFrame, m_seName, GarbezaSePlayCommand.STOP );
			}
			if( m_clear )
			{
				m_clear = false;			// OFF
				m_commandList.Clear();
			}
		}
		else
		{
			// 停止している場合は処理スキップ
			if( m_targetSprite.IsPlaying() == false ) return;

			// Commands whose frame lies between the previous and current frame fire, with both
			// ends included; across a forward loop's wrap the window runs on through the end and the start.
			foreach( GarbezaSeData dat in m_commandList )
			{
				bool direction = GetDirection();
				bool play = IsPlaySe( dat, direction );
				if( play )
				{
					if( dat.m_command == GarbezaSePlayCommand.PLAY )
					{
						Toolbox.AudioManager.Play( dat.m_seName );
					}
					else if( dat.m_command == GarbezaSePlayCommand.STOP )
					{
						Toolbox.AudioManager.Stop( dat.m_seName );
					}
				}
			}
			// Recorded after checking, so the next frame's window begins here.
			m_prevFrame = m_targetSprite._animeFrame;
		}
	}

	public void SetSeData( float time, string name, GarbezaSePlayCommand cmd )
	{
		GarbezaSeData  dat;

		dat = new GarbezaSeData();
		dat.m_time = time;
		dat.m_seName = name;
		dat.m_command = cmd;
		dat.m_prevFramePlayed = false;

		m_commandList.Add( dat );
		m_commandList.Sort(Compare);
	}
	/// <summary>
	/// Never returns 0, so entries with equal times have no fixed order.
	/// </summary>
	private	static	int Compare( GarbezaSeData x, GarbezaSeData y )
	{
		return x.m_time < y.m_time ? -1 : 1;
	}
	private bool GetDirection()
	{
		bool direction = false;

		switch( m_targetSprite.PlayDirection )
		{
		case SsAnimePlayDirection.Forward:			// 正順
			direction = true;
			break;
		case SsAnimePlayDirection.Reverse:			// 逆順
			direction = false;
			break;
		case SsAnimePlayDirection.RoundTrip:		// 正->逆
		// For round trips, direction comes from comparing frames, and equal frames count as
		// backward.
		case SsAnimePlayDirection.ReverseRoundTrip:	// 逆->正
			// フレームの前後関係で判定する
			direction = m_prevFrame < m_targetSprite._animeFrame ? true : false;

			break;
		}
		return direction;
	}

	/// <summary>
	/// Forward window example: prev 3, current 5, time 5 fires; a loop that wrapped (prev 29,
	/// current 1) fires times from 29 on and up to 1. GarbezaSeData is a struct, so the
	/// m_prevFramePlayed change only alters a local copy.
	/// </summary>
	private bool IsPlaySe( GarbezaSeData dat, bool direction )
	{
		bool play = false;

		if( direction )
		{
			bool wrapped = m_prevFrame > m_targetSprite._animeFrame;
			bool fromPrev = dat.m_time >= m_prevFrame, toCurrent = dat.m_time <= m_targetSprite._animeFrame;
			if( ( wrapped ? fromPrev || toCurrent : fromPrev && toCurrent ) && dat.m_prevFramePlayed == false )
			{
				play = true;
				dat.m_prevFramePlayed = true;
			}
			else
			{
				dat.m_prevFramePlayed = false;
			}
		}
		else
		{
			if( dat.m_time <= m_prevFrame && dat.m_time >= m_targetSprite._animeFrame && dat.m_prevFramePlayed == false )
			{
				play = true;
				dat.m_prevFramePlayed = true;
			}
			else
			{
				dat.m_prevFramePlayed = false;
			}
		}
		return play;
	}

	//================================================================
	// コマンド管理
	//================================================================
	public enum GarbezaSePlayCommand
	{
		PLAY = 0,		// SE再生
		STOP			// SE停止
	}
	[System.Serializable]
	private struct GarbezaSeData
	{
		public float					m_time;
		public string					m_seName;
		public GarbezaSePlayCommand		m_command;
		public bool						m_prevFramePlayed;

		public string DebugDump()
		{
			return string.Format( "time = {0} , name = {1} , cmd = {2}, flag = {3}", m_time, m_seName, m_command, m_prevFramePlayed );
		}
	}

	//================================================================
	// メンバ変数
	//================================================================

	// データ一覧
	private SsSprite				m_targetSprite = null;
	private float					m_prevFrame;
	private	bool					m_init = false;

	[SerializeField]
	private List<GarbezaSeData>		m_commandList = new List<GarbezaSeData>();
	public bool		m_edit;
	public bool		m_sePlay;
	public bool		m_seStop;
	public bool		m_clear;
	public string	m_seName = "Common_01";
}
