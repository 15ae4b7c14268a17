// Stand-in for the audio toolkit's AudioController: the categories of audio items, the global volume and the sounds playing.
// Nothing sounds; play calls make AudioObjects that keep their id, category and volume for the game to read back.
using System.Collections.Generic;
using UnityEngine;

public class AudioController : MonoBehaviour
{
	static AudioController instance;
	static float globalVolume = 1f;
	static readonly List<AudioObject> playing = new List<AudioObject>();

	public AudioCategory[] AudioCategories = new AudioCategory[0];

	/// <summary>The scene's audio controller: the first one awake, else the first one found.</summary>
	public static AudioController Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<AudioController>();
			}
			return instance;
		}
	}

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public static void SetGlobalVolume(float volume)
	{
		globalVolume = volume;
	}

	public static float GetGlobalVolume()
	{
		return globalVolume;
	}

	public static AudioCategory GetCategory(string name)
	{
		var controller = Instance;
		if (controller == null)
		{
			return null;
		}
		foreach (var category in controller.AudioCategories)
		{
			if (category.Name == name)
			{
				return category;
			}
		}
		return null;
	}

	public static AudioCategory NewCategory(string name)
	{
		var category = new AudioCategory(name);
		var controller = Instance;
		if (controller != null)
		{
			var list = new List<AudioCategory>(controller.AudioCategories);
			list.Add(category);
			controller.AudioCategories = list.ToArray();
		}
		return category;
	}

	/// <summary>Removes the category and stops what plays from it.</summary>
	public static void RemoveCategory(string name)
	{
		var controller = Instance;
		if (controller == null)
		{
			return;
		}
		var list = new List<AudioCategory>(controller.AudioCategories);
		list.RemoveAll(c => c.Name == name);
		controller.AudioCategories = list.ToArray();
		foreach (var obj in GetPlayingAudioObjects(true))
		{
			if (obj.category != null && obj.category.Name == name)
			{
				obj.Stop();
			}
		}
	}

	public static void AddToCategory(AudioCategory category, AudioItem item)
	{
		var items = new List<AudioItem>(category.AudioItems ?? new AudioItem[0]);
		items.Add(item);
		category.AudioItems = items.ToArray();
		item.category = category;
		foreach (var sub in item.subItems)
		{
			sub.item = item;
		}
	}

	public static AudioItem GetAudioItem(string id)
	{
		var controller = Instance;
		if (controller == null)
		{
			return null;
		}
		foreach (var category in controller.AudioCategories)
		{
			if (category.AudioItems == null)
			{
				continue;
			}
			foreach (var item in category.AudioItems)
			{
				if (item.Name == id)
				{
					if (item.category == null)
					{
						item.category = category;
					}
					return item;
				}
			}
		}
		return null;
	}

	public static AudioObject Play(string id)
	{
		return Play(id, 1f, 0f, 0f);
	}

	/// <summary>Plays the item's first sub item; null when the id is unknown or the item was played too recently.</summary>
	public static AudioObject Play(string id, float volume, float delay, float startTime)
	{
		// startTime is ignored here; in the toolkit it is the point in the clip where playback
		// starts.
		AudioItem item = GetAudioItem(id);
		if (item == null)
		{
			return null;
		}
		if (Time.time - item.lastPlayTime < item.MinTimeBetweenPlayCalls)
		{
			return null;
		}
		AudioSubItem sub = item.subItems != null && item.subItems.Length > 0 ? item.subItems[0] : null;
		return Begin(item, sub, volume, delay);
	}

	public AudioObject PlayAudioSubItem(AudioSubItem subItem, float volume, Vector3 worldPosition, Transform parent, float delay, float startTime, bool playWithoutAudioObject, AudioObject useExistingAudioObject)
	{
		if (subItem == null || subItem.item == null)
		{
			return null;
		}
		return Begin(subItem.item, subItem, volume, delay);
	}

	static AudioObject Begin(AudioItem item, AudioSubItem sub, float volume, float delay)
	{
		item.lastPlayTime = Time.time;
		var obj = new AudioObject(item, sub, volume, delay);
		playing.Add(obj);
		return obj;
	}

	public static void Stop(string id, float fadeOut)
	{
		foreach (var obj in GetPlayingAudioObjects(true))
		{
			if (obj.audioID == id)
			{
				obj.Stop(fadeOut);
			}
		}
	}

	/// <summary>
	/// includePausedAudio is ignored here; the toolkit leaves paused objects out when it is false.
	/// </summary>
	public static AudioObject[] GetPlayingAudioObjects(bool includePausedAudio)
	{
		playing.RemoveAll(o => !o.IsPlaying());
		return playing.ToArray();
	}

	public static AudioListener GetCurrentAudioListener()
	{
		return FindObjectOfType<AudioListener>();
	}
}
