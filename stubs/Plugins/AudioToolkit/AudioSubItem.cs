// Stand-in for the audio toolkit's AudioSubItem: one variation of an audio item (its clip).
using System;

[Serializable]
public class AudioSubItem
{
	[NonSerialized]
	public AudioItem item;
	/// <summary>How long the clip lasts in seconds; 0 when no clip length is known, and then a one-shot ends at once.</summary>
	public float ClipLength;
}
