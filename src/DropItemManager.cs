/*
 * Tallies the rewards dropped in a battle in one shared instance: money, parts, and characters
 * split into silver and gold by rarity. Treasure beans are registered by id. SetTreasureText later
 * looks one up, adds it to the matching tally and updates the battle menu. Init resets everything;
 * without it, counts carry over, since the static instance is never replaced.
 */
using UnityEngine;
using System.Collections.Generic;
using static Mirabex.Data;

public class DropItemManager {

	private int money;
	private int treasureNum;
	private int sliverNum;
	private int goldNum;

	private Dictionary<string,TreasureItemBean> beanDict;

	private DropItemManager(){
		beanDict = new Dictionary<string, TreasureItemBean>();
	}

	private static DropItemManager instance = new DropItemManager();

	public static DropItemManager GetInstance()
	{
		return instance;
	}

	public void Init()
	{
		beanDict = new Dictionary<string, TreasureItemBean>();
		money = 0;
		treasureNum = 0;
		sliverNum = 0;
		goldNum = 0;
	}

	public string MakeRandomId()
	{
		// The upper bound of Range is exclusive, so ids run from 1 to 9999998, zero-padded to
		// seven digits: 42 gives 0000042.
		int id = UnityEngine.Random.Range(1,9999999);
		return string.Format("{0:D7}",id);
	}

	public void AddTreasureItemBean(string id,TreasureItemBean bean)
	{
		// A duplicate id is ignored, so the first bean registered under it is kept.
		if(!beanDict.ContainsKey(id)){
			beanDict.Add(id,bean);
		}
	}

	public TreasureItemBean GetTreasureItemBean(string id)
	{
		if(beanDict.ContainsKey(id)){
			return beanDict[id];
		}
		return null;

	}

	public void SetTreasureText(string id)
	{

		// An empty or unregistered id does nothing; a null id throws on Equals.
		if(id.Equals(string.Empty)){
			return;
		}

		if(!beanDict.ContainsKey(id)){
			return;
		}

		TreasureItemBean bean = beanDict[id];
		switch(bean.DropItemType){
		case DropItemType.character:
			// Characters of rarity SR or above count as gold in menu slot 3, and all others as
			// silver in slot 2.
			if(Static.CharacterParamList.List[(CharaId)bean.DropItemParam].RarityId >= RarityId.SR){
				goldNum++;
				if(ScreenBattle.Instance){
					ScreenBattle.Instance.SetMainMenuItemText(goldNum,3);
				}
			}else{
				sliverNum++;
				if(ScreenBattle.Instance){
					ScreenBattle.Instance.SetMainMenuItemText(sliverNum,2);
				}
			}
			break;
		case DropItemType.money:
			money = money + bean.DropItemParam;
			if(ScreenBattle.Instance){
				// The menu receives this drop's amount, while money keeps the running total.
				ScreenBattle.Instance.SetMainMenuMoney(bean.DropItemParam);
			}
			break;
		case DropItemType.parts:
			treasureNum++;
			if(ScreenBattle.Instance){
				ScreenBattle.Instance.SetMainMenuItemText(treasureNum,1);
			}
			break;
		}
	}

	public int GetMoney()
	{
		return money;
	}

	/// <summary>
	/// The Add methods change the tallies without touching the menu.
	/// </summary>
	public void AddMoney(int money)
	{		
		this.money = this.money + money;
	}


	public int GetTreasureNum()
	{
		return treasureNum;
	}
	
	public void AddTreasureNum(int num)
	{
		treasureNum = treasureNum + num;
	}

	public void AddSilverNum(int num)
	{
		sliverNum = sliverNum + num;
	}

	public int GetSilverNum()
	{
		return sliverNum;
	}


	public void AddGoldNum(int num)
	{
		goldNum = goldNum + num;
	}

	public int GetGoldNum()
	{
		return goldNum;
	}
}
