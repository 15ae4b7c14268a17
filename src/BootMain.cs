using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Mainのシーン読み込みを行うが初期化を兼ねるクラス
/// </summary>
public class BootMain : MonoBehaviour
{
    /// <summary>
    /// Static so it keeps its value across scene loads.
    /// </summary>
    public static string NextScene;

	private System.Collections.IEnumerator Start()
	{
		// システム初期化待ち
		while (Toolbox.BootSystem == null)
		{
			yield return 0;
		}

		// Loads the network scene only if it is not already present, so the additive load never
		// creates a second copy.
		if (GameObject.Find("_Network") == null)
		{
			Application.LoadLevelAdditive("_Network");
		}
		
		// Additive loading finishes on a later frame, so the code waits until the network boot
		// registers itself.
		while (Toolbox.BootNetwork == null)
		{
			yield return 0;
		}

        // Preferences are saved only after both systems are up.
        PlayerPreference.SavePrefs();

        CreateDebugMenu(!PlayerPreference.FinalMode);
        
        // Moves to Entry only in final mode; otherwise the scene stays as it is.
        if (PlayerPreference.FinalMode)
        {
            Toolbox.SceneManager.ChangeScene ("Entry");
        }
	}

    private void Update()
    {
    }

    /// <summary>
    /// Calls to this method are removed at compile time unless MIRABEX_DEBUG is defined, and it
    /// expects a DebugManager object in the scene.
    /// </summary>
    [System.Diagnostics.Conditional("MIRABEX_DEBUG")]
    private void CreateDebugMenu(bool visible)
    {
        GameObject debugManager = GameObject.Find("DebugManager");
        debugManager.GetComponent<GarbezaUIDebugMenu>().CreateDebugMenu();
        GarbezaUIDebug.Instance.SetVisibleMenu(visible);
    }
}
