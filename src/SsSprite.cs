using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SpriteStudioアニメーションの再生コンポーネント. Each frame it moves the current frame (_animeFrame) by
/// Time.deltaTime * Speed * the animation's FPS between _startAnimeFrame and _endAnimeFrame in PlayDirection, and
/// refreshes its parts there. Passing the last frame ends one play; PlayCount 0 repeats forever, otherwise after
/// PlayCount plays it stops on the last frame, calls AnimationFinished and, with DestroyAtEnd, destroys its object.
/// </summary>
public class SsSprite : MonoBehaviour
{
	public delegate void AnimationCallback( SsSprite sprite );

	public SsAnimation				_animation;
	public float					_animeFrame;
	public int						_startAnimeFrame;
	public int						_endAnimeFrame;
	/// <summary>
	/// 再生回数. 0 repeats forever.
	/// </summary>
	public int						PlayCount;
	public float					Speed = 1f;
	public SsAnimePlayDirection		PlayDirection = SsAnimePlayDirection.Forward;
	public bool						PlayAtStart = true;
	public bool						DestroyAtEnd;
	public Material[]				_materials = new Material[0];
	public AnimationCallback		AnimationFinished;

	/// <summary>
	/// Tinted copies of materials, by source material name (see SpriteStudioAnimUtility.SetSSAnimColor).
	/// </summary>
	[System.NonSerialized]
	public Dictionary<string, Material>	mChangeMaterialList = new Dictionary<string, Material>();

	[System.NonSerialized]
	SsPart[]	_parts;
	[System.NonSerialized]
	SsAnimation	_partsAnimation;
	bool		_isPlaying;
	bool		_isFinished;
	bool		_forward = true;
	int			_playedCount;

	public SsAnimation Animation
	{
		get { return _animation; }
		set
		{
			_animation = value;
			_startAnimeFrame = 0;
			_endAnimeFrame = value != null ? value.EndFrame : 0;
			_animeFrame = 0;
			CreateParts();
		}
	}

	public float AnimFrame
	{
		get { return _animeFrame; }
		set
		{
			_animeFrame = value;
			UpdateAlways( true );
		}
	}

	public int StartFrame
	{
		get { return _startAnimeFrame; }
	}

	public int EndFrame
	{
		get { return _endAnimeFrame; }
	}

	public SsPartRes[] PartResList
	{
		get { return _animation != null ? _animation.PartList : new SsPartRes[0]; }
	}

	/// <summary>
	/// The parts of the current animation, made again when the animation field has changed.
	/// </summary>
	SsPart[] Parts
	{
		get
		{
			if( _parts == null || _partsAnimation != _animation )
			{
				CreateParts();
			}
			return _parts;
		}
	}

	void Awake()
	{
		// The players show and hide the sprite through its renderer.
		if( GetComponent<Renderer>() == null )
		{
			gameObject.AddComponent<MeshRenderer>();
		}
		CreateParts();
	}

	void Start()
	{
		if( PlayAtStart && _animation != null )
		{
			Play();
		}
	}

	void Update()
	{
		if( !_isPlaying )
		{
			return;
		}
		float fps = _animation != null ? _animation.FPS : 30;
		Step( Time.deltaTime * Speed * fps );
		UpdateAlways( false );
	}

	/// <summary>
	/// 再生. After a finished play it starts again from the first frame of the direction; otherwise it goes on from
	/// the current frame.
	/// </summary>
	public void Play()
	{
		bool backward = PlayDirection == SsAnimePlayDirection.Reverse || PlayDirection == SsAnimePlayDirection.ReverseRoundTrip;
		if( _isFinished )
		{
			_animeFrame = backward ? _endAnimeFrame : _startAnimeFrame;
		}
		_forward = !backward;
		_playedCount = 0;
		_isFinished = false;
		_isPlaying = true;
	}

	public void Pause()
	{
		_isPlaying = false;
	}

	public bool IsPlaying()
	{
		return _isPlaying;
	}

	public SsPart GetPart( int index )
	{
		SsPart[] parts = Parts;
		if( index < 0 || index >= parts.Length )
		{
			return null;
		}
		return parts[index];
	}

	/// <summary>
	/// The first part with this name, or null.
	/// </summary>
	public SsPart GetPart( string name )
	{
		foreach( SsPart part in Parts )
		{
			if( part._res.Name == name )
			{
				return part;
			}
		}
		return null;
	}

	/// <summary>
	/// Refreshes every part at the current frame now, also while paused.
	/// </summary>
	public void UpdateAlways( bool force )
	{
		int frame = (int)_animeFrame;
		foreach( SsPart part in Parts )
		{
			part.Update( frame );
		}
	}

	/// <summary>
	/// Nothing is drawn here, so there are no bounds to work out.
	/// </summary>
	public void updateBoundingBox()
	{
	}

	/// <summary>
	/// Destroys the tinted copies, empties the list and puts every part back on its own material.
	/// </summary>
	public void DestroyMaterialList()
	{
		SpriteStudioAnimUtility.DestroyMaterialList( mChangeMaterialList );
		foreach( SsPart part in Parts )
		{
			part.ChangeMaterial( MaterialOf( part._res ) );
		}
	}

	void CreateParts()
	{
		SsPartRes[] list = PartResList;
		_partsAnimation = _animation;
		_parts = new SsPart[list.Length];
		for( int i = 0 ; i < list.Length ; i++ )
		{
			_parts[i] = new SsPart( this, list[i], MaterialOf( list[i] ) );
		}
		UpdateAlways( true );
	}

	Material MaterialOf( SsPartRes res )
	{
		if( _materials == null || res.ImageIndex < 0 || res.ImageIndex >= _materials.Length )
		{
			return null;
		}
		return _materials[res.ImageIndex];
	}

	void Step( float delta )
	{
		float start = _startAnimeFrame;
		float end = _endAnimeFrame;
		float span = end - start + 1f;
		if( span <= 0f )
		{
			// An empty range ends each play at once.
			if( PlayDone() )
			{
				Finish( start );
			}
			return;
		}
		if( _forward )
		{
			_animeFrame += delta;
			while( _animeFrame > end )
			{
				switch( PlayDirection )
				{
				case SsAnimePlayDirection.RoundTrip:
					// Turns at the last frame; the play ends back at the first.
					_animeFrame = end - ( _animeFrame - end );
					_forward = false;
					break;
				case SsAnimePlayDirection.ReverseRoundTrip:
					if( PlayDone() )
					{
						Finish( end );
						return;
					}
					_animeFrame = end - ( _animeFrame - end );
					_forward = false;
					break;
				default:
					if( PlayDone() )
					{
						Finish( end );
						return;
					}
					_animeFrame -= span;
					break;
				}
				if( !_forward )
				{
					Step( 0f );
					return;
				}
			}
		}
		else
		{
			_animeFrame -= delta;
			while( _animeFrame < start )
			{
				switch( PlayDirection )
				{
				case SsAnimePlayDirection.ReverseRoundTrip:
					_animeFrame = start + ( start - _animeFrame );
					_forward = true;
					break;
				case SsAnimePlayDirection.RoundTrip:
					if( PlayDone() )
					{
						Finish( start );
						return;
					}
					_animeFrame = start + ( start - _animeFrame );
					_forward = true;
					break;
				default:
					if( PlayDone() )
					{
						Finish( start );
						return;
					}
					_animeFrame += span;
					break;
				}
				if( _forward )
				{
					Step( 0f );
					return;
				}
			}
		}
	}

	bool PlayDone()
	{
		_playedCount++;
		return PlayCount > 0 && _playedCount >= PlayCount;
	}

	void Finish( float frame )
	{
		_animeFrame = frame;
		_isPlaying = false;
		_isFinished = true;
		UpdateAlways( true );
		if( AnimationFinished != null )
		{
			AnimationFinished( this );
		}
		if( DestroyAtEnd )
		{
			Destroy( gameObject );
		}
	}
}
