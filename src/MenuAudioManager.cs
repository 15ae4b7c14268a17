/*
 * Maps each MenuSE value to a sound-effect name and forwards play and stop requests to
 * Toolbox.AudioManager through a lazily created singleton. Clear drops the singleton, so the next
 * Instance access builds a fresh map.
 */
using System.Collections.Generic;

public class MenuAudioManager
{
	public enum MenuSE
	{
		OK,
		GlobalButton,
		Back,
		Cancel,
		Deck,
		Get,
		NewCharacter,
		LevelUp,
		CardOneShot,
		CardEffect,
		Gacha,
		ComposeMeter,
		ComposeLevelUp,
		Sell,
		Gacha10
	}

	private static MenuAudioManager instance;

	/// <summary>
	/// The array is indexed by MenuSE ordinal, so its order must match the enum; for example
	/// MenuSE.Back (2) maps to "Common_03".
	/// </summary>
	private static string[] commonSeNames = new string[15]
	{
		"Common_01", "Common_02", "Common_03", "Common_04", "Common_05", "Menu_01", "Menu_02", "Menu_03", "Menu_04", "Menu_05",
		"Menu_06", "Menu_07", "Menu_08", "Menu_09", "Menu_10"
	};

	private Dictionary<string, string> menuSeList;

	public static MenuAudioManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new MenuAudioManager();
			}
			return instance;
		}
	}

	private MenuAudioManager()
	{
		Initialize();
	}

	public void Initialize()
	{
		menuSeList = new Dictionary<string, string>();
		int num = 0;
		while (num < commonSeNames.Length)
		{
			// Keys are enum names, so Play("Back") and Play(MenuSE.Back) reach the same entry.
			menuSeList.Add(((MenuSE)num).ToString(), commonSeNames[num]);
			num++;
		}
	}

	public void Clear()
	{
		if (menuSeList != null)
		{
			menuSeList.Clear();
		}
		instance = null;
		menuSeList = null;
	}

	public string GetSeName(string seName)
	{
		// Throws KeyNotFoundException for a name that is not a MenuSE member.
		return menuSeList[seName];
	}

	public void Play(string seName)
	{
		Toolbox.AudioManager.Play(GetSeName(seName));
	}

	public void Stop(string seName)
	{
		Toolbox.AudioManager.Stop(GetSeName(seName));
	}

	public static void Play(MenuSE seType)
	{
		Instance.Play(seType.ToString());
	}

	public static void Stop(MenuSE seType)
	{
		Instance.Stop(seType.ToString());
	}
}
