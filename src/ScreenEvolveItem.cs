/*
 * Builds a fixed list of fourteen evolvable item entries from the user's parts inventory. It shows
 * each entry's name and owned count in the EvolvItem prefab and lets the player evolve an entry
 * through a confirm window. FuncInitialize creates the prefab instances and collects their
 * PartsRoot managers into PartsRootDictionary, then fills mappingDict, evoList and the display in
 * that order. Tapping a highlighted frame stores the chosen entry in EvolvingItem and opens
 * EvolvItemWindow with the tap blocker. OK sends a PartsEvolve request, and its callback rebuilds
 * the list from the inventory and redraws it. DestroyUIPrefabInstance tears down the parts and
 * resets the shared collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ScreenEvolveItem : ScreenControllerBase
{
	public enum PrefabName
	{
		EvolvItem,
		EvolvItemWindow,
		TapBlocker
	}

	public enum AttachedPrefabName
	{
		HomeBg,
		HomeTitle
	}

	public const float EXP_GAUGE_FRAME = 99.0f;
	public const float STAMINA_GAUGE_FRAME = 99.0f;
	public const float BOTTOM_TEXT_SLIDE_SPEED = 1.0f;

	/// <summary>
	/// Entry chosen in the confirm window. TappedEvolveItem sets it, TappedYesButton reads it, and
	/// it is cleared on cancel or when the request finishes.
	/// </summary>
	private EvolveItem EvolvingItem = null;

	/// <summary>
	/// Parts root managers keyed by prefab name string, filled by both CreateUIPrefabInstance and
	/// SetScreenAttachedPrefabsPartsRoot. Lookups check ContainsKey first, so a missing prefab only
	/// skips that step.
	/// </summary>
	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
	/// <summary>
	/// Init parameters for each prefab, passed to MirabexUIUtility.CreateUIPrefabInstance.
	/// </summary>
	private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

	private readonly string SCREEN_NAME = "ScreenEvolveItem_screen";
	/// <summary>
	/// Fourteen entries in a fixed display order; entry i is shown on UI parts numbered i + 1.
	/// </summary>
	private List<EvolveItem> evoList = new List<EvolveItem>();
	/// <summary>
	/// Maps a parts item Id to the index of its entry in evoList.
	/// </summary>
	private Dictionary<int, int> mappingDict = new Dictionary<int, int>();

	public ScreenEvolveItem()
	{
	}

	/// <summary>
	/// Must run before MakeEvolveItemList. For example, Id 14 maps to index 0, the tokkofuku entry,
	/// and Id 1 maps to index 13, the pierce entry. Add throws on a duplicate key, so a second call
	/// needs DestroyUIPrefabInstance in between to reset the dictionary.
	/// </summary>
	private void MakeMappingDict()
	{
		mappingDict.Add( 14, 0 );
		mappingDict.Add(  4, 1 );
		mappingDict.Add(  5, 2 );
		mappingDict.Add(  6, 3 );
		mappingDict.Add(  7, 4 );
		mappingDict.Add(  8, 5 );
		mappingDict.Add(  9, 6 );
		mappingDict.Add( 10, 7 );
		mappingDict.Add( 11, 8 );
		mappingDict.Add( 12, 9 );
		mappingDict.Add( 13, 10 );
		mappingDict.Add(  2, 11 );
		mappingDict.Add(  3, 12 );
		mappingDict.Add(  1, 13 );
	}
	
	/// <summary>
	/// Recreates every entry from scratch so counts start at zero, then folds each inventory item
	/// into the entry its Id maps to.
	/// </summary>
	private void MakeEvolveItemList()
	{
		// List 作成
		User.PartsItem[] items = Mirabex.Data.UserStatus.PartsItemList;

		EvolveItem tokkofuku  = new Tokkofuku (Toolbox.SystemText.Get("screen_evolution_28"));
		EvolveItem tanran1    = new Tanran1   (string.Format(Toolbox.SystemText.Get("screen_evolution_27"), Toolbox.SystemText.Get("screen_evolution_18")));
		EvolveItem tanran2    = new Tanran2   (string.Format(Toolbox.SystemText.Get("screen_evolution_27"), Toolbox.SystemText.Get("screen_evolution_19")));
		EvolveItem tanran3    = new Tanran3   (string.Format(Toolbox.SystemText.Get("screen_evolution_27"), Toolbox.SystemText.Get("screen_evolution_20")));
		EvolveItem tanran4    = new Tanran4   (string.Format(Toolbox.SystemText.Get("screen_evolution_27"), Toolbox.SystemText.Get("screen_evolution_21")));
		EvolveItem tanran5    = new Tanran5   (string.Format(Toolbox.SystemText.Get("screen_evolution_27"), Toolbox.SystemText.Get("screen_evolution_22")));
		EvolveItem bontan1    = new Bontan1   (string.Format(Toolbox.SystemText.Get("screen_evolution_26"), Toolbox.SystemText.Get("screen_evolution_18")));
        EvolveItem bontan2    = new Bontan2   (string.Format(Toolbox.SystemText.Get("screen_evolution_26"), Toolbox.SystemText.Get("screen_evolution_19")));
		EvolveItem bontan3    = new Bontan3   (string.Format(Toolbox.SystemText.Get("screen_evolution_26"), Toolbox.SystemText.Get("screen_evolution_20")));
		EvolveItem bontan4    = new Bontan4   (string.Format(Toolbox.SystemText.Get("screen_evolution_26"), Toolbox.SystemText.Get("screen_evolution_21")));
		EvolveItem bontan5    = new Bontan5   (string.Format(Toolbox.SystemText.Get("screen_evolution_26"), Toolbox.SystemText.Get("screen_evolution_22")));
		EvolveItem ring       = new Ring      (Toolbox.SystemText.Get("screen_evolution_25"));
		EvolveItem necklace   = new Necklace  (Toolbox.SystemText.Get("screen_evolution_24"));
		EvolveItem pierce     = new Pierce    (Toolbox.SystemText.Get("screen_evolution_23"));

		// The Add order must match the index values stored in mappingDict.
		evoList = new List<EvolveItem>();
		
		evoList.Add( tokkofuku );
		evoList.Add( tanran1 );
		evoList.Add( tanran2 );
		evoList.Add( tanran3 );
		evoList.Add( tanran4 );
		evoList.Add( tanran5 );
		evoList.Add( bontan1 );
		evoList.Add( bontan2 );
		evoList.Add( bontan3 );
		evoList.Add( bontan4 );
		evoList.Add( bontan5 );
		evoList.Add( ring );
		evoList.Add( necklace );
		evoList.Add( pierce );
		
		foreach ( var item in items )
		{
			int key = ( int )item.Id;
			// Ids below 1 are skipped. Every other Id must have a mappingDict entry, or the
			// indexer throws KeyNotFoundException.
			if ( key < 1 ) { continue; }
			int listKey = mappingDict[ ( int )item.Id ];

			// Counts add up when several items share an entry. The evolve flag and parts Id are
			// overwritten, so the last item processed wins.
			evoList[ listKey ].AddItem( item.Num );
			evoList[ listKey ].SetIsEvolve( item.IsCanEvolve() );
			evoList[ listKey ].AddPartsId( item.Id );

			// Need count and result Id are read from the static PartsParam table only when the
			// item can evolve; otherwise they keep their initial values.
			if ( item.IsCanEvolve() )
			{
				evoList[ listKey ].AddNeedItemNum( Mirabex.Data.Static.PartsParam.DataList[ item.Id ].EvolvePartsNum );
				evoList[ listKey ].AddEvolvedItemId( Mirabex.Data.Static.PartsParam.DataList[ item.Id ].EvolvePartsId );
			}
			
		}
	}
	
	/// <summary>
	/// Both windows get depth 1, while EvolvItem gets no parameters. Uses Add, so a second call
	/// without DestroyUIPrefabInstance throws on duplicate keys.
	/// </summary>
	public void SetPrefabInitParams()
	{
		PartsRootInitInfo.Add( PrefabName.EvolvItem,		new Dictionary<string, float>() {  } );
		PartsRootInitInfo.Add( PrefabName.EvolvItemWindow,	new Dictionary<string, float>() { { "depth", 1 } } );
		PartsRootInitInfo.Add( PrefabName.TapBlocker,		new Dictionary<string, float>() { { "depth", 1 } } );
	}

	/// <summary>
	/// Order matters. The prefabs must exist before PartsRootDictionary is filled, the top menu
	/// setters need HomeTitle from that dictionary, and the mapping must exist before the list is
	/// built and shown.
	/// </summary>
	public override bool	FuncInitialize()
	{
		// ui instance を create
		CreateUIPrefabInstance();

		// ui instanceの監修を取得
		SetScreenAttachedPrefabsPartsRoot();

		// global menu 周り
		SetGlobalMenuDelegate();

		// top menu
		SetTopMenuButtonText();
		SetTopMenuBackButton();
		SetTopMenuSwitchButtonVisible();

		MakeMappingDict();
		MakeEvolveItemList();
		SetEvolveItemInfo();

		return ( true );
	}

	/// <summary>
	/// Can be rerun after each evolve. Entries that can evolve get a ping-pong red-to-green tween
	/// on their count and a tap handler on their frame; the other entries lose both.
	/// </summary>
	public void SetEvolveItemInfo()
	{
		string attachedName = PrefabName.EvolvItem.ToString();
		if ( PartsRootDictionary.ContainsKey( attachedName ) )
		{
			for ( int i = 0; i < evoList.Count; ++i )
			{
				// UI part names are 1-based, so entry 0 uses name1, ownNum1 and frame1.
				int ii = i + 1;
				var evo = evoList[ i ];

				PartsRootDictionary[ attachedName ].SetChildText( "name" +   ii.ToString(), evo.GetItemName() );
				PartsRootDictionary[ attachedName ].SetChildText( "ownNum" + ii.ToString(), evo.GetItemNum().ToString() );
				
				if ( evo.GetIsEvolve() )
				{
					var ownNumParts = PartsRootDictionary[ attachedName ].GetUIParts( "ownNum" + ii.ToString() );
					var t = ownNumParts.GetComponent< TweenColor >();

					// The tween is added only when absent, so repeated refreshes do not stack
					// components.
					if ( t == null )
					{
						TweenColor c = ownNumParts.gameObject.AddComponent< TweenColor >();
						c.from = UnityEngine.Color.red;
						c.to = UnityEngine.Color.green;
						c.duration = 0.3f;
						c.style = UITweener.Style.PingPong;
					}

					var btn = PartsRootDictionary[ attachedName ].GetButtonComponent( "frame" + ii.ToString() );
					if ( btn != null ) { btn.OnTapDelegate = TappedEvolveItem; }
				}
				else
				{
					var ownNumParts = PartsRootDictionary[ attachedName ].GetUIParts( "ownNum" + ii.ToString() );
					var t = ownNumParts.gameObject.GetComponent< TweenColor >();

					// Destroying the tween leaves whatever color it last set, so the text is reset
					// to white.
					if ( t != null ) { UnityEngine.Object.Destroy( t ); ownNumParts.Label.TextColor = UnityEngine.Color.white; }

					var btn = PartsRootDictionary[ attachedName ].GetButtonComponent( "frame" + ii.ToString() );
					if ( btn != null ) { btn.OnTapDelegate = null; }
				}
			}

			// The panel is activated only after every field has been filled.
			PartsRootDictionary[ attachedName ].SetActive( true );
		}
	}
	
	/// <summary>
	/// Opens the confirm window for the tapped frame and fills the template's %ItemDefault%,
	/// %ItemNum% and %ItemAfter% placeholders from the chosen entry.
	/// </summary>
	private void TappedEvolveItem( UnityEngine.GameObject obj )
	{
		string attachedName = PrefabName.EvolvItemWindow.ToString();
		if ( PartsRootDictionary.ContainsKey( attachedName ) )
		{
			// どれが押されたかを取得する
			int num = MirabexUIUtility.ExtractObjectNameToInt( obj );
			// The number is treated as 1-based, matching the "frame" + (i + 1) names set in
			// SetEvolveItemInfo; for example, 3 picks evoList[2].
			EvolvingItem = evoList[ num - 1 ];

			string message = Toolbox.SystemText.Get("lbl_charabox_0003");
			message = message.Replace( "%ItemDefault%", EvolvingItem.GetItemName() );
			message = message.Replace( "%ItemNum%", EvolvingItem.GetNeedItemNum().ToString() );
			// The result name is looked up among the evoList entries by parts Id and is empty if
			// none matches.
			message = message.Replace( "%ItemAfter%", GetNameFromId( EvolvingItem.GetEvolvedItemId() ) );

			PartsRootDictionary[ attachedName ].SetChildText( "missionName", message );

			var okBtn = PartsRootDictionary[ attachedName ].GetButtonComponent( "ButtonOk" );
			if ( okBtn != null ) { okBtn.OnTapDelegate = TappedYesButton; }

			var ngBtn = PartsRootDictionary[ attachedName ].GetButtonComponent( "ButtonNg" );
			if ( ngBtn != null ) { ngBtn.OnTapDelegate = TappedNoButton; }

			PartsRootDictionary[ attachedName ].GetUIParts( "rewardObj" ).Sprite.spriteName = GetImageName( EvolvingItem.GetPartsId() );

			PartsRootDictionary[ attachedName ].SetActive( true );
			// The tap blocker goes up with the window and comes down in TappedNoButton or
			// FinishedEvolveItem.
			EnableTapBlocker( true );
		}
	}
	
	/// <summary>
	/// Sends the evolve request for EvolvingItem's parts Id. OK is disabled first and stays
	/// disabled until FinishedEvolveItem re-enables it.
	/// </summary>
	private void TappedYesButton( UnityEngine.GameObject obj )
	{
		string attachedName = PrefabName.EvolvItemWindow.ToString();

		if ( PartsRootDictionary.ContainsKey( attachedName ) )
		{
			var btn = PartsRootDictionary[ attachedName ].GetButtonComponent( "ButtonOk" );

			if ( btn != null )
			{
				btn.Disable = true;
				
				// Setup, then the parameter, then the Connect coroutine started on the network
				// manager with FinishedEvolveItem as its callback.
				Toolbox.NetworkManager.Setup( NetworkManager.Type.PartsEvolve, true );
				Toolbox.NetworkManager.SetParam_PartsEvolve( EvolvingItem.GetPartsId() );
				Toolbox.NetworkManager.StartCoroutine( Toolbox.NetworkManager.Connect( FinishedEvolveItem ) );
			}
		}
	}
	
	private void TappedNoButton( UnityEngine.GameObject obj )
	{
		string attachedName = PrefabName.EvolvItemWindow.ToString();
		if ( PartsRootDictionary.ContainsKey( attachedName ) )
		{
			EvolvingItem = null;
			PartsRootDictionary[ attachedName ].SetActive( false );
			EnableTapBlocker( false );
		}
	}
	
	/// <summary>
	/// The end code is not inspected. The list is rebuilt from the current UserStatus inventory and
	/// redrawn, then the window closes, OK is re-enabled and the blocker is removed.
	/// </summary>
	private void FinishedEvolveItem( NetworkTaskBase.EndCode code )
	{
		string attachedName = PrefabName.EvolvItemWindow.ToString();

		if ( PartsRootDictionary.ContainsKey( attachedName ) )
		{
			EvolvingItem = null;

			MakeEvolveItemList();
			SetEvolveItemInfo();

			PartsRootDictionary[ attachedName ].SetActive( false );

			var btn = PartsRootDictionary[ attachedName ].GetButtonComponent( "ButtonOk" );
			if ( btn != null ) { btn.Disable = false; }

			EnableTapBlocker( false );
		}
	}

	/// <summary>
	/// Appends a two-digit suffix to item_L_; for example, TANRAN_1 gives item_L_13. An Id with no
	/// case returns the bare prefix.
	/// </summary>
	private string GetImageName( PartsId id ) 
	{
		string imageName = "item_L_";

		switch ( id )
		{
			case ( PartsId.PIERCE ):	imageName += "01";	break;
			case ( PartsId.RING ):		imageName += "02";	break;
			case ( PartsId.NECKLACE ):	imageName += "03";	break;
			case ( PartsId.TANRAN_1 ):	imageName += "13";	break;
			case ( PartsId.TANRAN_2 ):	imageName += "12";	break;
			case ( PartsId.TANRAN_3 ):	imageName += "11";	break;
			case ( PartsId.TANRAN_4 ):	imageName += "10";	break;
			case ( PartsId.TANRAN_5 ):	imageName += "09";	break;
			case ( PartsId.BONTAN_1 ):	imageName += "08";	break;
			case ( PartsId.BONTAN_2 ):	imageName += "07";	break;
			case ( PartsId.BONTAN_3 ):	imageName += "06";	break;
			case ( PartsId.BONTAN_4 ):	imageName += "05";	break;
			case ( PartsId.BONTAN_5 ):	imageName += "04";	break;
			case ( PartsId.TOKKOFUKU ):	imageName += "15";	break;
			default						:						break;
		}

		return ( imageName );
	}
	
	// プレハブインスタンスからParts Rootを取得する
	public void SetScreenAttachedPrefabsPartsRoot()
	{
		// Looks up the screen's own scene object by name. If that object or its config is missing,
		// nothing is registered and the HomeTitle-based setup does nothing.
		var screenAttachedPrefabObject = UnityEngine.GameObject.Find( SCREEN_NAME );

		if ( screenAttachedPrefabObject != null )
		{
			GarbezaSceneConfig config = screenAttachedPrefabObject.GetComponent< GarbezaSceneConfig >();

			if ( config != null )
			{
				foreach ( var obj in config.objLists )
				{
					// Each config key becomes the dictionary key. Only objects with a PartsRoot
					// child that holds a manager are registered, after StartUpInit.
					UnityEngine.Transform partsRootTransform = GarbezaUIUtility.FindChildRecursively( obj.Value.transform, "PartsRoot" );

					if ( partsRootTransform != null )
					{
						MirabexUIPartsRootManager partsRoot = partsRootTransform.GetComponent< MirabexUIPartsRootManager >();

						if ( partsRoot != null ) { partsRoot.StartUpInit( true ); PartsRootDictionary.Add( obj.Key, partsRoot ); }
					}
				}
			}
		}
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

	/// <summary>
	/// Used as the global menu callback and passed along with the back-button screen change. The
	/// collections are replaced rather than cleared, so a later FuncInitialize can Add the same
	/// keys again.
	/// </summary>
	public void DestroyUIPrefabInstance()
	{
		foreach ( var parts in PartsRootDictionary )
		{
			parts.Value.DestroyUIObject();
		}

		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo	= new Dictionary<PrefabName, Dictionary<string, float>>();

		evoList	= new List<EvolveItem>();
		mappingDict = new Dictionary<int, int>();
	}

	public void SetGlobalMenuDelegate()
	{
		GlobalMenuFactory globalMenuFactory = GlobalMenuFactory.instance;
		
		if ( globalMenuFactory != null )
		{
			globalMenuFactory.ButtonTappedDelegate = DestroyUIPrefabInstance;
		}
	}
	
	public void SetTopMenuButtonText()
	{
		string attachedName = AttachedPrefabName.HomeTitle.ToString();

		if ( PartsRootDictionary.ContainsKey( attachedName ) )
		{
			PartsRootDictionary[ attachedName ].SetChildTextId( "TitleText", "screen_evolution_35" );
		}
	}
	
	public void SetTopMenuBackButton()
	{
		string attachedName = AttachedPrefabName.HomeTitle.ToString();

		if ( PartsRootDictionary.ContainsKey( attachedName ) )
		{
			var btn = PartsRootDictionary[ attachedName ].GetButtonComponent( "BackButton" );
			if ( btn != null ) { btn.OnTapDelegate = TappedTopMenuBackButton; }
		}
	}

	public void TappedTopMenuBackButton( UnityEngine.GameObject gameObject )
	{
		// Switches to ScreenBoxMenu, handing DestroyUIPrefabInstance to SetNextScreen as a
		// delegate.
		Toolbox.UIManager.SetNextScreen( "ScreenBoxMenu", DestroyUIPrefabInstance, null, false, true );
	}
	
	public void SetTopMenuSwitchButtonVisible()
	{
		string attachedName = AttachedPrefabName.HomeTitle.ToString();

		if ( PartsRootDictionary.ContainsKey( attachedName ) )
		{
			// Hides the system button and its background on the title bar for this screen.
			PartsRootDictionary[ attachedName ].SetActiveSpecifiedObject( "SystemButton", false );
			PartsRootDictionary[ attachedName ].SetActiveSpecifiedObject( "SystemButtonBg", false );
		}
	}
	
	public void EnableTapBlocker( bool enable )
	{
		string attachedName = PrefabName.TapBlocker.ToString();
		if ( PartsRootDictionary.ContainsKey( attachedName ) ) { PartsRootDictionary[ attachedName ].SetActive( enable ); }
	}

	/// <summary>
	/// Linear scan of evoList that returns the name of the first entry with a matching parts Id, or
	/// an empty string.
	/// </summary>
	private string GetNameFromId( PartsId partsId )
	{
		foreach ( var evo in evoList )
		{
			if ( evo.GetPartsId() == partsId ) { return evo.GetItemName(); }
		}
		
		return ( string.Empty );
	}
	
	/// <summary>
	/// State for one display slot: a localized name fixed at construction, plus the count, evolve
	/// flag, need count and ids that MakeEvolveItemList fills in.
	/// </summary>
	abstract public class EvolveItem
	{
		protected PartsId partsId;
		protected string	name;
		protected PartsId	evolvedId;
		protected int		num = 0;
		protected int		needNum = 0;
		protected bool		canEvolve = false;

		protected EvolveItem( string name ) { this.name = name; }

		public void AddEvolvedItemId( PartsId id )	{ evolvedId = id; }
		public PartsId GetEvolvedItemId()			{ return ( evolvedId );	}

		public void AddPartsId( PartsId id )		{ partsId = id; }
		public PartsId GetPartsId()					{ return ( partsId );	}

		/// <summary>
		/// Accumulates, unlike the other setters, which overwrite.
		/// </summary>
		public void AddItem( int num )				{ this.num += num; }
		public int GetItemNum()						{ return ( num );	}

		public void AddNeedItemNum( int num )		{ needNum = num; }
		public int GetNeedItemNum()					{ return ( needNum );}

		public string GetItemName()					{ return ( name ); }

		public void SetIsEvolve( bool state )		{ canEvolve = state; }
		public bool GetIsEvolve()					{ return ( canEvolve );}
	}

	/// <summary>
	/// Each subclass adds only a constructor, giving each slot in evoList its own type.
	/// </summary>
	public class Tokkofuku : EvolveItem
	{
		public Tokkofuku( string name ) : base( name ) { }
	}

	public class Tanran1 : EvolveItem
	{
		public Tanran1( string name ) : base( name ) { }
	}

	public class Tanran2 : EvolveItem
	{
		public Tanran2( string name ) : base( name ) { }
	}

	public class Tanran3 : EvolveItem
	{
		public Tanran3( string name ) : base( name ) { }
	}

	public class Tanran4 : EvolveItem
	{
		public Tanran4( string name ) : base( name ) { }
	}

	public class Tanran5 : EvolveItem
	{
		public Tanran5( string name ) : base( name ) { }
	}

	public class Bontan1 : EvolveItem
	{
		public Bontan1( string name ) : base( name ) { }
	}

	public class Bontan2 : EvolveItem
	{
		public Bontan2( string name ) : base( name ) { }
	}

	public class Bontan3 : EvolveItem
	{
		public Bontan3( string name ) : base( name ) { }
	}

	public class Bontan4 : EvolveItem
	{
		public Bontan4( string name ) : base( name ) { }
	}

	public class Bontan5 : EvolveItem
	{
		public Bontan5( string name ) : base( name ) { }
	}

	public class Ring : EvolveItem
	{
		public Ring( string name ) : base( name ) { }
	}

	public class Necklace : EvolveItem
	{
		public Necklace( string name ) : base( name ) { }
	}

	public class Pierce : EvolveItem
	{
		public Pierce( string name ) : base( name ) { }
	}
		
}
