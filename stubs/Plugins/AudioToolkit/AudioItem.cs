// Stand-in for the audio toolkit's AudioItem: one playable sound id, its category and its variations (sub items).
using System;

[Serializable]
public class AudioItem
{
	public string Name;
	[NonSerialized]
	public AudioCategory category;
	public bool DestroyOnLoad = true;
	/// <summary>A play call sooner than this many seconds after the last one is ignored.</summary>
	public float MinTimeBetweenPlayCalls = 0.1f;
	/// <summary>A looping item plays until stopped.</summary>
	public bool Loop;
	public AudioSubItem[] subItems = new AudioSubItem[0];

	[NonSerialized]
	internal float lastPlayTime = float.NegativeInfinity;
}
