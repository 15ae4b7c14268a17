// Stand-in for the audio toolkit's AudioCategory: a named group of audio items sharing one volume.
using System;

[Serializable]
public class AudioCategory
{
	public string Name;
	public float Volume = 1f;
	public AudioItem[] AudioItems = new AudioItem[0];

	public AudioCategory()
	{
	}

	public AudioCategory(string name)
	{
		Name = name;
	}
}
