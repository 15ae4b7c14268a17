/*
 * Counts combo hits in one shared instance that Init resets, and shows the count on the battle
 * screen only from the second hit on.
 */
using UnityEngine;

public class ComboManager
{
	private int combo;

	private ComboManager(){}

	private static ComboManager instance = new ComboManager();

	public static ComboManager GetInstance()
	{
		return instance;
	}

	public void Init()
	{
		combo = 0;
	}

	public void Combo()
	{
		combo++;
		if(combo>1&&ScreenBattle.Instance){
			ScreenBattle.Instance.SetComboText(combo);
		}
	}
	public int GetCombo()
	{
		return combo;
	}
}
