/// <summary>
/// Options for optimized reliable-delta-compressed updates for this observed component. 
/// </summary>
/// <remarks>
/// The component OnDeserialize will always get called, to give you the most recent state received.
/// </remarks>
public enum ViewSynchronization
{
	/// <summary>
	/// Off is 0, so a default-initialised field means no synchronization.
	/// </summary>
	Off,
	ReliableDeltaCompressed,
	Unreliable,
	UnreliableOnChange,
}

namespace ExitGames.Client.Photon
{
	/// <summary>
	/// Lite targets for events are not the same as "target groups" in PhotonNetwork.
	/// </summary>
	public enum ReceiverGroup : byte
	{
    /// <summary>Default value (not sent).</summary>
		Others = 0,
    /// <summary>Everyone in the current room (including this peer).</summary>
		All = 1,
    /// <summary>The Master Client of the current room.</summary>
		MasterClient = 2,
	}


	/// <summary>
	/// Values are bit flags, so GameAndActor is 3 and None must stay 0 for flag tests.
	/// </summary>
	[System.FlagsAttribute]
	public enum PropertyTypeFlag : byte
	{
        /// <summary>No Flag.</summary>
		None = 0,
        /// <summary>Game Properties (will be pushed to whole room at reset).</summary>
		Game = 1,
        /// <summary>Player Properties (will be pushed to all peers at a new join).</summary>
		Actor = 2,
        /// <summary> = Game | Actor (including Game properties and all Player properties).</summary>
		GameAndActor = Game | Actor,
	}
}
