/*
 * Plays a one-shot acquisition animation with a sound effect while the music volume is faded, then
 * waits for a tap anywhere before moving to ScreenHome. FuncInitialize creates the ResultGet and
 * ScreenTouch prefabs and calls ShowFirstGet. The animation's finish callback brings up the touch
 * layer and returns the music fade. The tap destroys every part before switching screens.
 */
using System.Linq;
using System.Collections.Generic;

public class ScreenFirstGet : ScreenControllerBase
{
	public enum PrefabName
	{
		ResultGet,
		ScreenTouch
	}

	private MusicVolumeFader musicFader;

	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
	private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

	public ScreenFirstGet() { }
	
	public void SetPrefabInitParams()
	{
		// ShowFirstGet reads startFrame and endFrame back to bound the animation to frames 0
		// through 149.
		PartsRootInitInfo.Add( PrefabName.ResultGet, new Dictionary<string, float>() { { "loop", 1 }, { "startFrame", 0 }, { "endFrame", 149 } } );
		PartsRootInitInfo.Add( PrefabName.ScreenTouch, new Dictionary<string, float>() {  } );
	}

	public override bool	FuncInitialize()
	{
		// ui instance を create
		CreateUIPrefabInstance();

		ShowFirstGet();

		return ( true );
	}
	
	public void CreateUIPrefabInstance()
	{
		SetPrefabInitParams();

		PrefabName[] names = PartsRootInitInfo.Keys.ToArray();
		
		foreach ( var name in names )
		{
			string n = name.ToString();
			MirabexUIUtility.CreateUIPrefabInstance( n, PartsRootInitInfo[ name ], PartsRootDictionary, false );
		}
	}

	public void DestroyUIPrefabInstance()
	{
		foreach ( var parts in PartsRootDictionary )
		{
			parts.Value.DestroyUIObject();
		}

		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo	= new Dictionary<PrefabName, Dictionary<string, float>>();
	}

	public void ShowFirstGet()
	{
		// The fader is kept in a field so FinishFirstGet can call FadeReturn on the same
		// component.
		this.musicFader = base.gameObject.AddComponent<MusicVolumeFader>();
		this.musicFader.FadeMusicTrigger( Toolbox.AudioManager.volumeMusic, 0.2f, 0.5 );

		MenuAudioManager.Play( MenuAudioManager.MenuSE.NewCharacter );

		string attachedName = PrefabName.ResultGet.ToString();
		if ( PartsRootDictionary.ContainsKey( attachedName ) )
		{
			PartsRootDictionary[ attachedName ].SetSpriteAnimationFrameRange( 
				"ResultGet", PartsRootInitInfo[ PrefabName.ResultGet ][ "startFrame" ], PartsRootInitInfo[ PrefabName.ResultGet ][ "endFrame" ], false 
			);
			
			PartsRootDictionary[ attachedName ].SetSpriteAnimationFinishCallBack( "ResultGet", FinishFirstGet );
			PartsRootDictionary[ attachedName ].SetActive( true );
			PartsRootDictionary[ attachedName ].PlaySpriteAnimation( "ResultGet", false );

			// With i fixed at 1, only RareStar1 is shown: j = 0 passes j < i, and j = 1 to 5 fail,
			// which hides RareStar2 to RareStar6.
			int i = 1;
			for ( int j = 0; j < 6; j++ )
			{
				( PartsRootDictionary[ attachedName ].GetUIParts( "RareStar" + (j + 1) ) ).gameObject.SetActive( j < i );
			}
		}
	}
	
	private void FinishFirstGet( SsSprite sprite )
	{
		string attachedName = PrefabName.ResultGet.ToString();
		if ( PartsRootDictionary.ContainsKey( attachedName ) )
		{
			// The finish callback is cleared first so it does not fire again.
			PartsRootDictionary[ attachedName ].SetSpriteAnimationFinishCallBack( "ResultGet", null );

			ShowScreenTouch();

			this.musicFader.FadeReturn( -1d );
		}
	}
	
	private void ShowScreenTouch()
	{
		string attachedName = PrefabName.ScreenTouch.ToString();
		if ( PartsRootDictionary.ContainsKey( attachedName ) )
		{
			var btn = PartsRootDictionary[ attachedName ].GetButtonComponent( "ScreenTouch" );
			// Without the ScreenTouch button, the layer stays hidden and no tap handler is set.
			if ( btn != null )
			{
				btn.OnTapDelegate = TappedScreenTouch;
				PartsRootDictionary[ attachedName ].SetActive( true );
			}
		}
	}
	
	private void TappedScreenTouch( UnityEngine.GameObject obj )
	{
		// Parts are destroyed here, before the screen switch, and no cleanup delegate is passed to
		// SetNextScreen.
		DestroyUIPrefabInstance();
		Toolbox.UIManager.SetNextScreen( "ScreenHome", null, null, true, false );
	}
}
