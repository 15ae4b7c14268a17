/*
 * Spawns battle reward pickups and tracks them until their movement ends. The Initialize...Reward
 * methods pick a drop point and call Create, either directly or through WaitCreate, which delays
 * each queued spawn by 0.02 s times the shared waitCounter. Create spawns a prefab, attaches a
 * movement component chosen by TreasureMoveType, may register a TreasureItemBean with
 * DropItemManager, and appends the object's ItemMoveBase to items. IsRewardEnd polls that list and
 * Destory empties it. Start must run before any spawn, because it builds the list, the random
 * source and the parts-name table.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Mirabex.Data;

/// <summary>
/// 報酬マネージャー.
/// </summary>
public class ItemRewardManager : MonoBehaviour {

	/// <summary>
	/// アイテムの移動の種類.
	/// </summary>
	public enum TreasureMoveType
	{
		/// <summary>
		/// In Create, Treasure spawns a chest with ItemMoveRotate and ItemMoveTreasure, and Jump
		/// spawns an ItemMoveJump with identity rotation. Bound, and any value not listed, spawns
		/// with ItemMoveRotate plus ItemMoveBound.
		/// </summary>
		Treasure,
		Jump,
		Bound,
	}	
	
	/// <summary>
	/// アイテム種類.
	/// </summary>
	public enum TreasureType{
		/// <summary>
		/// コイン.
		/// </summary>
		Coin,

		/// <summary>
		/// カード(ノーマル).
		/// </summary>
		CardNormal,

		/// <summary>
		/// カード(レア).
		/// </summary>
		CardRare,

		/// <summary>
		/// ピアス.
		/// </summary>
		Pierce,

		/// <summary>
		/// 指輪.
		/// </summary>
		Ring,

		/// <summary>
		/// ネックレス.
		/// </summary>
		Neckless,
	
		/// <summary>
		/// ぼんたん.
		/// </summary>
		Bontan,

		/// <summary>
		/// たんらん.
		/// </summary>
		Tanran,

		/// <summary>
		/// とっこうふく.
		/// </summary>
		TokkoFuku,
	}

	/// <summary>
	/// アイテム情報リスト.
	/// </summary>
	private List<ItemMoveBase> items;
	
    /// <summary>
	/// スピードの最大値.
	/// </summary>
	public float speedMax = 5.0f;

    /// <summary>
	/// バウンドするたびにspeedを減算する値.
	/// </summary>
	public float speedSub = 0.4f;

    /// <summary>
	/// バウンド回数の最小.
	/// </summary>
	public int boundMin = 2;

    /// <summary>
	/// バウンド回数の最大.
	/// </summary>
	public int boundMax = 5;

    /// <summary>
	/// バウンド回数.
	/// </summary>
	public int boundCount;
	

    /// <summary>
	/// バウンドする高さ(地面に情報と比較して).
	/// </summary>
	public float boundHeightRate  = 0.8f;

    /// <summary>
	/// Z軸進行方向移動スピード.
	/// </summary>
	public float speedZ = 1.0f;

    /// <summary>
	/// Z軸進行方向のバウンドする度に行われる減算処理.
	/// </summary>
	public float speedZSub;
	
    /// <summary>
	/// 回転度.
	/// </summary>
	public float rotDegree = 35.0f;
	
    /// <summary>
	/// 上に行く速度.
	/// </summary>
	public float jump = 7.0f;

    /// <summary>
	/// ジャンプ時に上昇力を減算する値.
	/// </summary>
	public float jumpSub = 0.2f;

    /// <summary>
	/// Z軸方向に転がる強さ.
	/// </summary>
	public float longJump = 5.0f;

    /// <summary>
	/// ジャンプ時にZ軸進行方向に加算する値.
	/// </summary>
	public float longJumpSub = 0.15f;

    /// <summary>
	/// 長ジャンプ時に移動位置より浮かす高さ.
	/// </summary>
	public float longJumpWait = 1.0f;
	
    /// <summary>
	/// 宝箱演出の表示カウント.
	/// </summary>
	public int flushCount = 16;

    /// <summary>
	/// 移動位置.
	/// </summary>
	public Vector3 movePoint = new Vector3(0.0f, 3.0f, 10.0f);

	/// <summary>
	/// Maps a parts drop parameter (1 to 14) to its prefab name. Start fills it through
	/// InitializePartsModelNameDict, and GetPartsModelName reads it.
	/// </summary>
	private Dictionary<int, string> partsModelNameDict;
		
	/// <summary>
	/// Seeded in Start. Its only use is offsetting the ItemNumber of chest items by Next() % 20.
	/// </summary>
	private EzRandom LocalRandom;

	// 非同期宝箱生成カウンタ.
	private int waitCounter = 0;

	/// <summary>
	/// 初期化処理.
	/// </summary>
	void Start () {
		Toolbox.ItemRewardManager = this;
		// Create, Destory, IsRewardEnd and RewardNum all dereference items, so none of them may
		// run before Start.
		items = new List<ItemMoveBase>();
		this.LocalRandom = new EzRandom();

		this.LocalRandom.SetSeed(Time.frameCount);

		this.InitializePartsModelNameDict();
	}

	/// <summary>
	/// 更新処理.
	/// </summary>
	void Update () {

	}
	
	/// <summary>
	/// 破棄処理.
	/// </summary>
	public void Destory(){	
		// Skips entries whose component or GameObject has already been destroyed, because Unity's
		// overloaded null check makes destroyed objects compare equal to null.
		foreach(ItemMoveBase ib in this.items) {
			if(ib != null && ib.gameObject != null) {
				DestroyObject(ib.gameObject);
			}
		}
		// Once the list is cleared, RewardNum returns 0 and IsRewardEnd returns true until new
		// items are created.
		this.items.Clear();
	}
	
	/// <summary>
	/// 指定タイプのアイテムを生成.
	/// </summary>
	/// <param name="moveType">移動方法.</param>
	/// <param name="itemObjName">生成アイテムのプレファブ名.</param>
	/// <param name="pos">ポジション情報.</param>
	/// <param name="rot">ローテーション情報.</param>
	public void WaitCreate(TreasureMoveType moveType, string itemObjName, Vector3 pos, Quaternion rot)
	{
		// Each queued spawn gets a later delay. After a reset, the 1st waits 0.02 s and the 20th
		// waits 0.40 s. The counter is not reset here, so repeated calls keep stretching the
		// delay.
		this.waitCounter ++;
		this.StartCoroutine(WaitCreate(this.waitCounter * 0.02f, moveType, itemObjName, pos, rot));
	}
	
	/// <summary>
	/// 指定タイプのアイテムを生成.
	/// </summary>
	/// <param name="t">遅延時間.</param>
	/// <param name="moveType">移動方法.</param>
	/// <param name="itemObjName">生成アイテムのプレファブ名.</param>
	/// <param name="pos">ポジション情報.</param>
	/// <param name="rot">ローテーション情報.</param>
	private IEnumerator WaitCreate(float t, TreasureMoveType moveType, string itemObjName, Vector3 pos, Quaternion rot)
	{
		// WaitForSeconds uses scaled game time, so a Time.timeScale of 0 holds the spawn back.
		yield return new WaitForSeconds(t);

		Create(moveType, itemObjName, pos, rot);
	}
		
	/// <summary>
	/// 指定タイプのアイテムを生成.
	/// </summary>
	/// <param name="moveType">移動方法.</param>
	/// <param name="itemObjName">生成アイテムのプレファブ名.</param>
	/// <param name="pos">ポジション情報.</param>
	/// <param name="rot">ローテーション情報.</param>
	public GameObject Create(TreasureMoveType moveType, string itemObjName, Vector3 pos, Quaternion rot)
	{	
		GameObject itemPrefab;
		switch (moveType)
		{
		default:
		case TreasureMoveType.Bound:
			// Every branch lifts the spawn point 0.5 above pos.
			itemPrefab = Toolbox.ObjectManager.CreateObject(itemObjName, pos + new Vector3(0.0f, 0.5f, 0.0f), rot) as GameObject;
			itemPrefab.AddComponent<ItemMoveRotate>();
			ItemMoveBound bound = itemPrefab.AddComponent<ItemMoveBound>();
			// ItemNumber is read before the Add at the end of Create, so it equals the index the
			// item will take in items. For example, with 3 items already tracked it gets 3.
			bound.ItemNumber = items.Count;	//アイテム番号.
			break;
			
		case TreasureMoveType.Jump:
			itemPrefab = Toolbox.ObjectManager.CreateObject(itemObjName, pos + new Vector3(0.0f, 0.5f, 0.0f), Quaternion.identity) as GameObject;
			ItemMoveJump jump = itemPrefab.AddComponent<ItemMoveJump>();
			jump.ItemNumber = items.Count;	//アイテム番号.
			BattleAudioManager.Play(BattleAudioManager.BattleSE.Present);
			break;
			
		case TreasureMoveType.Treasure:
			// The Treasure branch always spawns the Item04_01 prefab and does not use itemObjName.
			itemPrefab = Toolbox.ObjectManager.CreateObject("Item04_01", pos + new Vector3(0.0f, 0.5f, 0.0f), rot) as GameObject;
			itemPrefab.AddComponent<ItemMoveRotate>();
			ItemMoveTreasure treasure = itemPrefab.AddComponent<ItemMoveTreasure>();
			// Adds LocalRandom.Next() % 20 to the list index, so chest numbers need not follow
			// spawn order.
			treasure.ItemNumber = items.Count + LocalRandom.Next() % 20;	//アイテム番号.
			break;
		}
		
		// This overload parents items to the manager's own GameObject. The DropItemType overload
		// parents them to Container.ScreenBattle instead.
		itemPrefab.transform.parent = this.gameObject.transform;
		// Stores the ItemMoveBase found on the spawned object, which IsRewardEnd later polls.
		this.items.Add(itemPrefab.GetComponent<ItemMoveBase>());
		return itemPrefab;
	}

	/// <summary>
	/// 指定タイプのアイテムを生成.
	/// </summary>
	/// <param name="moveType">移動方法.</param>
	/// <param name="dropType">生成アイテムのタイプ.</param>
	/// <param name="pos">ポジション情報.</param>
	/// <param name="rot">ローテーション情報.</param>
	public void WaitCreate(TreasureMoveType moveType, DropItemType dropType, int dropParam, Vector3 pos, Quaternion rot, int lp = -1) {
		// Uses the same 0.02 s staggering as the string overload. lp is passed through to Create,
		// where it decides whether a bound item registers a bean.
		this.waitCounter ++;
		this.StartCoroutine(WaitCreate(this.waitCounter * 0.02f, moveType, dropType, dropParam, pos, rot, lp));
	}

	/// <summary>
	/// 指定タイプのアイテムを生成.
	/// </summary>
	/// <param name="moveType">移動方法.</param>
	/// <param name="dropType">生成アイテムのタイプ.</param>
	/// <param name="pos">ポジション情報.</param>
	/// <param name="rot">ローテーション情報.</param>
	private IEnumerator WaitCreate(float t, TreasureMoveType moveType, DropItemType dropType, int dropParam, Vector3 pos, Quaternion rot, int lp = -1) {
		yield return new WaitForSeconds(t);
		Create(moveType, dropType, dropParam, pos, rot, lp);
	}
		
	/// <summary>
	/// 指定タイプのアイテムを生成.
	/// </summary>
	/// <param name="moveType">移動方法.</param>
	/// <param name="dropType">生成アイテムのタイプ.</param>
	/// <param name="pos">ポジション情報.</param>
	/// <param name="rot">ローテーション情報.</param>
	public GameObject Create(TreasureMoveType moveType, DropItemType dropType, int dropParam, Vector3 pos, Quaternion rot, int lp = -1) {	
		GameObject itemPrefab;
		switch (moveType) {
		default:
		case TreasureMoveType.Bound:
			// GetItemModel applies the 0.5 upward offset itself and chooses the prefab from
			// dropType and dropParam.
			itemPrefab = GetItemModel(dropType, dropParam, pos, rot);
			itemPrefab.AddComponent<ItemMoveRotate>();
			ItemMoveBound bound = itemPrefab.AddComponent<ItemMoveBound>();
			bound.ItemNumber = items.Count;	//アイテム番号.
			// Each bound item gets its own id. A bean is registered only when lp is not -1, and
			// AddTreasureItemBean further limits that to lp 0. For example, a 20-coin spread with
			// lp 0..19 registers one bean carrying dropParam, while the other 19 coins only get
			// ids.
			bound.Id = DropItemManager.GetInstance().MakeRandomId();
			if(-1 != lp) this.AddTreasureItemBean(bound.Id, lp, dropType, dropParam);

			break;
			
		case TreasureMoveType.Jump:
			itemPrefab = GetItemModel(dropType, dropParam, pos, Quaternion.identity);
			ItemMoveJump jump = itemPrefab.AddComponent<ItemMoveJump>();
			jump.ItemNumber = items.Count;	//アイテム番号.
			jump.Id = DropItemManager.GetInstance().MakeRandomId();
			// Jump items always register a bean with their type and param, through the overload
			// that passes index 0.
			this.AddTreasureItemBean(jump.Id, dropType, dropParam);

			BattleAudioManager.Play(BattleAudioManager.BattleSE.Present);
			break;
			
		case TreasureMoveType.Treasure:
			// Unlike the other branches, the chest is spawned exactly at pos, with no 0.5 lift.
			itemPrefab = Toolbox.ObjectManager.CreateObject("Item04_01", pos, rot) as GameObject;
			itemPrefab.AddComponent<ItemMoveRotate>();
			ItemMoveTreasure treasure = itemPrefab.AddComponent<ItemMoveTreasure>();
			// The chest component keeps the real drop type and param. The bean registered below
			// carries DropItemType.non with param 0, whatever lp is.
			treasure.TreasureType = dropType;
			treasure.TreasureParam = dropParam;
			treasure.ItemNumber = items.Count + LocalRandom.Next() % 20;	//アイテム番号.
			treasure.Id = DropItemManager.GetInstance().MakeRandomId();
			this.AddTreasureItemBean(treasure.Id, DropItemType.non, 0);
			break;
		}
		
		// Parented under the battle screen, so these items follow Container.ScreenBattle's
		// transform rather than the manager's.
		itemPrefab.transform.parent = Container.ScreenBattle.transform;
		this.items.Add(itemPrefab.GetComponent<ItemMoveBase>());
		return itemPrefab;
	}

	/// <summary>
	/// Uses the first boss body as the drop point. If the boss list is null or empty, or its first
	/// body is null, it uses the GameObject found by the first regular enemy's ModelName instead.
	/// It spawns 20 Bound coins, then one or two chests, because integer Random.Range(1, 3)
	/// excludes 3.
	/// </summary>
	public void InitializeReward()
	{
		BattleAudioManager.Play(BattleAudioManager.BattleSE.Coin);
		List<EnemyModelBean> bossList = MonsterModelManager.GetInstance().GetBossEnemyBeanList();
		
		Transform bossTransform;
		
		if(null == bossList || bossList.Count == 0 || null == bossList[0].Body)
		{
			List<EnemyBean> enemyList = MonsterModelManager.GetInstance().GetEnemyBeanList();
			
			bossTransform = GameObject.Find(enemyList[0].ModelName).transform;
		}
		else
		{
			bossTransform = bossList[0].Body.transform;
		}
		
		for(int i = 0; i < 20; i++)
		{
			this.Create(TreasureMoveType.Bound, "Item00_01", bossTransform.localPosition, bossTransform.localRotation);
		}
		
		string[] treasureKind = 
		{
			"Item05_01",
			"Item05_02",
			"Item07_01",
			"Item08_01",
			"Item09_01",
			"Item10_01",
			"Item11_01",
			"Item12_01",
		};
		
		for(int i = UnityEngine.Random.Range(1, 3); i > 0; i--)
		{
			int kindOfTreasure = UnityEngine.Random.Range(0, 100);
			
			// Maps a roll of 0..99 onto treasureKind with weights of 5, 10, 20, 20, 20, 12, 8 and
			// 5 percent. For example, a roll of 60 fails every test before < 75 and yields index
			// 4, "Item09_01".
			kindOfTreasure = 
				 kindOfTreasure < 5  ? 0 :
				(kindOfTreasure < 15 ? 1 :
				(kindOfTreasure < 35 ? 2 :
				(kindOfTreasure < 55 ? 3 :
				(kindOfTreasure < 75 ? 4 :
				(kindOfTreasure < 87 ? 5 :
				(kindOfTreasure < 95 ? 6 :
				7
				))))));
	
			this.Create(TreasureMoveType.Treasure, treasureKind[kindOfTreasure], bossTransform.localPosition, bossTransform.localRotation);
		}
	}

	private void InitializePartsModelNameDict()
	{
		// Keys must match the parts ids used as drop params. Dictionary.Add throws on a duplicate
		// key, so each id may appear only once.
		this.partsModelNameDict = new Dictionary<int, string>();

		this.partsModelNameDict.Add(1, "Item07_01");
		this.partsModelNameDict.Add(2, "Item08_01");
		this.partsModelNameDict.Add(3, "Item09_01");
		this.partsModelNameDict.Add(4, "Item11_01");
		this.partsModelNameDict.Add(5, "Item11_02");
		this.partsModelNameDict.Add(6, "Item11_03");
		this.partsModelNameDict.Add(7, "Item11_04");
		this.partsModelNameDict.Add(8, "Item11_05");
		this.partsModelNameDict.Add(9, "Item10_01");
		this.partsModelNameDict.Add(10, "Item10_02");
		this.partsModelNameDict.Add(11, "Item10_03");
		this.partsModelNameDict.Add(12, "Item10_04");
		this.partsModelNameDict.Add(13, "Item10_05");
		this.partsModelNameDict.Add(14, "Item12_01");
	}

	private string GetPartsModelName(int itemId)
	{
		// The indexer throws KeyNotFoundException for any id other than 1 to 14.
		return this.partsModelNameDict[itemId];
	}

	private bool IsTasuCharacter(CharacterParam param)
	{
		// True when any of the three Compose flags is set. Such characters get the Item05_02 card
		// model instead of Item05_01.
		return param.ComposeAttackPoint || param.ComposeHitPoint || param.ComposeSpeedPoint;
	}

	private string GetCardModelName(CharacterParam param)
	{
		if(IsTasuCharacter(param))
		{
			return "Item05_02";
		}
		else
		{
			return "Item05_01";
		}
	}

	private void ChangeItemTexture(GameObject go, Texture2D tex)
	{
		MeshRenderer[] renderers = go.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer mr in renderers)
		{
			if (mr.material == null)
			{ continue; }
			// Reading material gives each renderer its own material instance, so the texture
			// change stays on this object and leaves the shared asset untouched.
			mr.material.mainTexture = tex;
		}
	}

	/// <summary>
	/// 指定タイプのアイテムモデルを取得する.
	/// </summary>
	/// <param name="type">指定タイプ.</param>
	/// <returns>取得したアイテムモデル.</returns>
	public GameObject GetItemModel(DropItemType type, int param, Vector3 pos, Quaternion rot )
	{
		GameObject prefab = null;
		Texture2D tex = null;

		switch (type){
		case DropItemType.character:
			CharacterParamList master = Mirabex.Data.Static.CharacterParamList;
			// param is cast to CharaId and used as the key into the static character master list.
			CharacterParam testData = master.List[(CharaId)param];

			prefab = Toolbox.ObjectManager.CreateObject(GetCardModelName(testData), pos + new Vector3(0.0f, 0.5f, 0.0f), rot) as GameObject;
			// Rarity 4 or higher gets the i05_02 texture and lower rarities get i05_01.
			// ChangeItemTexture then applies it to every child MeshRenderer.
			if((int)testData.RarityId >= 4) {
				tex = Toolbox.ObjectManager.CreateObject("i05_02") as Texture2D;
			}
			else {
				tex = Toolbox.ObjectManager.CreateObject("i05_01") as Texture2D;
			}
			ChangeItemTexture(prefab, tex);
			break;
		case DropItemType.parts:
			prefab = Toolbox.ObjectManager.CreateObject(GetPartsModelName(param), pos + new Vector3(0.0f, 0.5f, 0.0f), rot) as GameObject;
			break;
		case DropItemType.money:
			prefab = Toolbox.ObjectManager.CreateObject("Item00_01", pos + new Vector3(0.0f, 0.5f, 0.0f), rot) as GameObject;
			break;
		// Any other drop type spawns nothing, and null is returned.
		default:
			break;
		}
		return prefab;
	}

	/// <summary>
	/// 子金魚用アイテムモデルの取得.
	/// </summary>
	/// <param name="minnow"></param>
	public void InitializeMinnowReward(Transform minnow, QuestMapParamUnit.MapEnemyInfo info){
		// Returns before waitCounter is reset or a sound plays when the enemy drops nothing.
		if(info.DropItemType == DropItemType.non) return;

		// Restarts the staggering, so this drop's first delayed coin waits 0.02 s.
		waitCounter = 0;
		BattleAudioManager.Play(BattleAudioManager.BattleSE.Coin);
		
		switch (info.DropItemType){
		// Any type other than money spawns a single chest immediately. The Treasure branch
		// registers its bean regardless of lp.
		default:
		case DropItemType.character:
		case DropItemType.parts:
			Create(TreasureMoveType.Treasure, info.DropItemType, info.DropItemParam, minnow.localPosition, minnow.localRotation, -1);
			break;
		case DropItemType.money:				// 分散ドロップ.
			// Money is split into 20 delayed Bound coins, each carrying the full DropItemParam.
			// Only the coin with i == 0 registers a bean.
			for (int i = 0; i < 20; i++) {
				this.WaitCreate(TreasureMoveType.Bound, info.DropItemType, info.DropItemParam, minnow.localPosition, minnow.localRotation, i);
			}
			break;
		}
	}

	public void AddTreasureItemBean(string id, DropItemType type, int param)
	{
		this.AddTreasureItemBean(id, 0, type, param);
	}

	public void AddTreasureItemBean(string id, int index, DropItemType type, int param)
	{
		// Only index 0 is registered, so a spread of many pickups produces one bean per drop
		// rather than one per pickup.
		if(index == 0) {
			DropItemManager.GetInstance().AddTreasureItemBean(id, new TreasureItemBean(type, param));
		}
	}

	/// <summary>
	/// ボス用アイテムモデルの取得.
	/// </summary>
	/// <param name="boss"></param>
	public void InitializeBossReward(Transform boss, int spreadMoney, SpreadDropItemInfo[] items, QuestMapParamUnit.MapEnemyInfo info){
		// Reset once for the whole boss drop, so all delayed coins below share one growing
		// counter. With one money spread item and a money drop, the last spread-money coin is the
		// 60th and waits 1.2 s.
		waitCounter = 0;
		BattleAudioManager.Play(BattleAudioManager.BattleSE.Coin);
		
		//分散アイテム.
		if(items != null) {
			foreach(SpreadDropItemInfo sdi in items) {
				// There is no default case here, so spread entries of other types are skipped. In
				// the main drop below, default falls into the chest branch instead.
				switch (sdi.DropItemType){
				case DropItemType.character:
				case DropItemType.parts:
					Create(TreasureMoveType.Treasure, sdi.DropItemType, sdi.DropItemParam, boss.localPosition, boss.localRotation, -1);
					break;
				case DropItemType.money:				// 分散ドロップ.
					for (int i = 0; i < 20; i++) {
						this.WaitCreate(TreasureMoveType.Bound, sdi.DropItemType, sdi.DropItemParam, boss.localPosition, boss.localRotation, i);
					}
					break;
				}	
			}
		}

		//ドロップアイテム.
		if(info.DropItemType != DropItemType.non) {
			switch (info.DropItemType){
			default:
			case DropItemType.character:
			case DropItemType.parts:
				Create(TreasureMoveType.Treasure, info.DropItemType, info.DropItemParam, boss.localPosition, boss.localRotation, -1);
				break;
			case DropItemType.money:				// 分散ドロップ.
				for (int i = 0; i < 20; i++) {
					this.WaitCreate(TreasureMoveType.Bound, info.DropItemType, info.DropItemParam, boss.localPosition, boss.localRotation, i);
				}
				break;
			}	
		}

		//分散お金生成.
		for (int i = 0; i < 20; i++) {
			// Always spawned, even when spreadMoney is 0. The coin with i == 0 registers a money
			// bean carrying spreadMoney.
			this.WaitCreate(TreasureMoveType.Bound, DropItemType.money, spreadMoney, boss.localPosition, boss.localRotation, i);
		}
	}
	
	/// <summary>
	/// 報酬処理が終了したかどうか.
	/// </summary>
	/// <returns>true=終了、false=残っている.</returns>
	public bool IsRewardEnd()
	{
		// Returns true for an empty list, and false at the first item whose IsEnd() is false.
		for(int i = 0; i < this.items.Count; i++)
		{
			if(!items[i].IsEnd())
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// 報酬総数.
	/// </summary>
	public int RewardNum()
	{
		// Counts every item created since the last Destory, including items that have already
		// finished.
		return items.Count;
	}
}
