// Stand-in for Unity's engine (UnityEngine): AudioClip and AudioListener, silent holders.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}
}
