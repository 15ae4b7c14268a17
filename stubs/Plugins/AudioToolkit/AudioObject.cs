// Stand-in for the audio toolkit's AudioObject: one playing instance of an audio item. Nothing sounds; it keeps what plays,
// its category and volume, and counts as playing until stopped or, for a one-shot, until its clip length has passed.
using UnityEngine;

public class AudioObject
{
	public string audioID;
	public AudioCategory category;
	public AudioItem audioItem;
	public AudioSubItem subItem;
	/// <summary>The volume the play call asked for; the category and global volumes apply on top.</summary>
	public float volume;

	float startTime;
	float endTime;
	bool stopped;

	internal AudioObject(AudioItem item, AudioSubItem sub, float volume, float delay)
	{
		audioItem = item;
		subItem = sub;
		audioID = item.Name;
		category = item.category;
		this.volume = volume;
		startTime = Time.time + delay;
		endTime = item.Loop ? float.PositiveInfinity : startTime + (sub != null ? sub.ClipLength : 0f);
	}

	/// <summary>The volume heard: own volume times the category and global volumes.</summary>
	public float volumeTotal
	{
		get { return volume * (category != null ? category.Volume : 1f) * AudioController.GetGlobalVolume(); }
	}

	public bool IsPlaying()
	{
		return !stopped && Time.time <= endTime;
	}

	/// <summary>Stops at once: with nothing sounding, a fade-out has nothing to fade.</summary>
	public void Stop(float fadeOut)
	{
		stopped = true;
	}

	public void Stop()
	{
		Stop(0f);
	}
}
