// Stand-in for Unity's engine: UnityEngine.SceneManagement, whose scenes are the ones Application loads.
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Additive) Application.LoadLevelAdditive(sceneName); else Application.LoadLevel(sceneName);
		}
	}
}
