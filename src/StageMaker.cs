/*
 * Builds the battle stage and moves it and its enemies on as the current area advances. The single
 * instance runs Init from Awake, which starts StageManager fresh or from a saved area and then
 * loads the map prefab. InitStage keeps named near-field children of that map as templates, hides
 * the originals and assembles two areas from random copies, 16 units apart on z, sharing them
 * through Container. MakeNextMap moves the second area into the first slot and builds a new second
 * one, and SetNextEnemy shifts the next area's enemies by compZ and refreshes enemy turn tracking
 * for the current play mode.
 */
using UnityEngine;
using System.Collections.Generic;
using static QuestMapParamUnit;

/// <summary>
/// ステージ生成
/// </summary>
public class StageMaker : MonoBehaviour 
{
	private Logger logger;

	private GameObject area1;		// エリア1
	private GameObject area2;		// エリア2
	private GameObject road01;		// 道のみ01
	private GameObject road02;		// 道のみ02
	/// <summary>
	/// Templates keyed by child name and filled only in InitStage; the area builders look up
	/// left01/left02 and righ01/righ02 here and throw KeyNotFoundException if the map lacked one.
	/// </summary>
	private Dictionary<string,GameObject> leftGoDict = new Dictionary<string, GameObject>();	// 左端のプレハブ
	private Dictionary<string,GameObject> righGoDict = new Dictionary<string, GameObject>();	// 右端のプレハブ
	private GameObject stageMap;	// マップの親
	/// <summary>
	/// Equals the 16-unit z gap between the Area1 road at 0 and the Area2 road at -16; SetNextEnemy
	/// adds it to enemy z.
	/// </summary>
	private float compZ = -16f;		// マップ移動に必要なZ座標

	//-----------------------------------
	// Singleton
	// シングルトン
	//-----------------------------------
	static StageMaker instance = null;
	
	/// <summary>
	/// A second StageMaker destroys only this component and returns before Init, so stage building
	/// and map loading are not repeated for the duplicate.
	/// </summary>
	void Awake()
	{
		if( instance == null ){
			instance = this;
		}else{
			Destroy( this );
			return;
		}
		
		Init();
	}

	void Start () 
	{
	}

	public static StageMaker GetInstance()
	{
		return instance;
	}

	public void Init(){
		StageBean stageBean = DataConverter.GetInstance().GetStageInfo();

		// ステージ情報生成
		if (InterruptionManager.GetInstance().IsInterrupted()) {
			// A resumed battle passes the saved area id, so StageManager starts from that area
			// instead of the beginning.
			StageManager.GetInstance().InterruptionInit(stageBean, InterruptionManager.GetInstance().LoadData.areaId);
		} else {
			StageManager.GetInstance().Init(stageBean);
		}

		// マップ生成
		InitStage(stageBean.MapId);
	}

	/// <summary>
	/// ステージの初期化
	/// </summary>
	public void InitStage(string mapId)
	{
		// Stage配置物の生成
		stageMap = new GameObject("Stage");
		// Parented under the battle screen, so destroying that object also destroys the whole
		// stage.
		stageMap.transform.parent = Container.ScreenBattle.transform;

		// 特定の場所配置物
		GameObject mapObj;
		// The map prefab name is "f" followed by the stage's MapId, for example MapId 01_1 loads
		// f01_1.
		string f = "f" + mapId;
		mapObj = Toolbox.ObjectManager.MapLoad(f);
		mapObj.transform.parent = stageMap.transform;

		// 近景にあるそれぞれのパートを生成
		foreach( Transform c in GarbezaUIUtility.FindChildRecursively(mapObj.transform, "near_field")){
			if(c.name.Equals("left01") && !leftGoDict.ContainsKey("left01")){
				leftGoDict.Add("left01", c.gameObject);
			}
			if(c.name.Equals("left02") && !leftGoDict.ContainsKey("left02")){
				leftGoDict.Add("left02", c.gameObject);
			}
			if(c.name.Equals("righ01") && !righGoDict.ContainsKey("righ01")){
				righGoDict.Add("righ01", c.gameObject);
			}
			if(c.name.Equals("righ02") && !righGoDict.ContainsKey("righ02")){
				righGoDict.Add("righ02", c.gameObject);
			}
			if(c.name.Equals("road01") && road01 == null){
				road01 = c.gameObject;
			}
			if(c.name.Equals("road02") && road02 == null){
				road02 = c.gameObject;
			}
			// Every child, matched or not, is moved to y -10 before the group is hidden.
			c.position = new Vector3(0, -10, 0);
		}

		// エリア1（ラストマス）とエリア2（ファーストマス）
		area1 = MakeArea1Map();
		// Both builders instantiate from the templates collected above, so they must run after the
		// loop.
		area2 = MakeArea2Map();
		area1.transform.parent = stageMap.transform;
		area2.transform.parent = stageMap.transform;
		
		// オリジナルの近景は非表示にする
		GarbezaUIUtility.FindChildRecursively(mapObj.transform, "near_field").gameObject.SetActive(false);

		// 画面色に関するクラスを取得
		Container.BattleMapColor = GarbezaUIUtility.FindChildRecursively(mapObj.transform, "BattleMapColor").gameObject.GetComponent<BattleMapColor>();
		
		// Container shares the stage root and both areas with other code; MakeNextMap refreshes
		// the two area entries.
		Container.Stage = stageMap;
		Container.Area1 = area1;
		Container.Area2 = area2;
	}

	/// <summary>
	/// ダンジョンの次のフェーズへ進む
	/// NEXT演出終了時に呼ばれる
	/// </summary>
	private void SetNextEnemy()
	{
		AreaBean nextAreaBean = StageManager.GetInstance().GetCurrentAreaBean();
		// Area id 0 keeps its enemies where they are stored; later areas get y forced to 0 and z
		// shifted by compZ, so z -1.8 becomes -17.8. The shift changes the beans themselves, so
		// calling this again for the same area moves them a further 16 back.
		if(StageManager.GetInstance().GetCurrentAreaId() > 0){
			foreach(StageEnemyBean enemyBean in nextAreaBean.EnemyBeanList){
				enemyBean.EnemyPosition = new Vector3(enemyBean.EnemyPosition.x, 0f, enemyBean.EnemyPosition.z + compZ);
			}
		}
		Container.EnemyMaker.RegistEnemy(nextAreaBean.EnemyBeanList);
		// Photon multiplay is checked before Bluetooth, so if both flags were set the networked
		// manager is the one reset.
		if(Toolbox.PhotonConnector.IsMultiplay){
			NetworkMultiTurnManager.GetInstance().ResetEnemyTurnInfo();
		}else if(Toolbox.BlueToothConnector.IsMultiplay){
			MultiTurnManager.GetInstance().ResetEnemyTurnInfo();
		}else{
			TurnManager.GetInstance().SetEnemyTurnInfo();
		}
	}

	/// <summary>
	/// 次のマスに進んだ時（阿頼耶識発動時）に マスの配置を入れ替える
	/// </summary>
	void MakeNextMap()
	{
		Destroy( area1 );
		// Cloning area2 before destroying it keeps its layout; Instantiate without a parent leaves
		// the clone at the scene root with area2's world position, hence the reparenting below.
		area1 = Instantiate( area2 ) as GameObject;
		Destroy( area2 );

		int areaId = StageManager.GetInstance().GetCurrentAreaId();

		// Even ids reuse the Area1 layout pushed 16 back, so its road lands at -16 and its parts
		// at -12 and -20, matching an Area2 build; odd ids, for example area 3, build Area2
		// directly.
		if(areaId % 2 == 0){
			// 今いるマスが偶数マス
			area2 = MakeArea1Map();
			area2.transform.position = new Vector3(area2.transform.position.x, 0f, area2.transform.position.z - 16f);	// エリア1（ラストマス）とエリア2（ファーストマス）
		}else{
			// 今いるマスが奇数マス
			area2 = MakeArea2Map();
		}

		area1.transform.parent = stageMap.transform;
		area2.transform.parent = stageMap.transform;

		Container.Area1 = area1;
		Container.Area2 = area2;
	}

	GameObject MakeArea1Map()
	{
		// 道の生成
		GameObject road = Instantiate(road02) as GameObject;
		road.name = "road01";
		road.transform.position = Vector3.zero;

		// パーツの生成
		GameObject leftParts = new GameObject("LeftParts");		// 左側の建物パーツの親
		GameObject rightParts = new GameObject("RightParts");	// 右側の建物パーツの親
		List<int> leftPartsIdList = new List<int>();
		List<int> rightPartsIdList = new List<int>();

		for(int n = 0; n < 2; ++n){
			// Random.Range with int bounds excludes the upper bound, so each slot picks 1 or 2,
			// that is the left01 or left02 template.
			int leftPartsId = UnityEngine.Random.Range(1, 3);
			leftPartsIdList.Add(leftPartsId);
		}
		for(int m = 0; m < 2; ++m){
			int rightPartsId = UnityEngine.Random.Range(1, 3);
			rightPartsIdList.Add(rightPartsId);
		}
		// 左側に並べる
		for(int n = 0; n < leftPartsIdList.Count; ++n){
			string f = "left0" + leftPartsIdList[n].ToString();
			GameObject leftPart = Instantiate(leftGoDict[f]) as GameObject;
			leftPart.transform.eulerAngles = new Vector3(0, 270, 0);
			// Two left pieces, turned 270 degrees, stand at x 7.5 and z 4 then -4, 8 units apart;
			// the right pieces mirror them at x -7.5, turned 90.
			leftPart.transform.position = new Vector3(7.5f, 0, 4.0f - n * 8);
			leftPart.transform.parent = leftParts.transform;
		}
		// 右側に並べる
		for(int m = 0; m < rightPartsIdList.Count; ++m){
			string f = "righ0" + rightPartsIdList[m].ToString();
			GameObject rightPart = Instantiate(righGoDict[f]) as GameObject;
			rightPart.transform.eulerAngles = new Vector3(0, 90, 0);
			rightPart.transform.position = new Vector3(-7.5f, 0f, 4.0f - m * 8);
			rightPart.transform.parent = rightParts.transform;
		}
		
		// 必要なパーツは全部 GameObjectになった

		// Stageマスにまとめる
		GameObject areaObj = new GameObject("Area1");

		// 全部Stageマスの子にする
		road.transform.parent = areaObj.transform;
		leftParts.transform.parent = areaObj.transform;
		rightParts.transform.parent = areaObj.transform;

		return areaObj;
	}
	
	GameObject MakeArea2Map()
	{
		// 道の生成
		GameObject road = Instantiate(road01) as GameObject;
		road.name = "road02";
		// Area2 sits one area length back: road at z -16 and side pieces at z -12 and -20.
		road.transform.position = new Vector3(0, 0, -16);
		
		// パーツの生成
		GameObject leftParts = new GameObject("LeftParts");		// 左側の建物パーツの親
		GameObject rightParts = new GameObject("RightParts");	// 右側の建物パーツの親
		List<int> leftPartsIdList = new List<int>();
		List<int> rightPartsIdList = new List<int>();
		
		for(int n = 0; n < 2; ++n){
			int leftPartsId = UnityEngine.Random.Range(1, 3);
			leftPartsIdList.Add(leftPartsId);
		}
		for(int m = 0; m < 2; ++m){
			int rightPartsId = UnityEngine.Random.Range(1, 3);
			rightPartsIdList.Add(rightPartsId);
		}
		// 左側に並べる
		for(int n = 0; n < leftPartsIdList.Count; ++n){
			string f = "left0" + leftPartsIdList[n].ToString();
			GameObject leftPart = Instantiate(leftGoDict[f]) as GameObject;
			leftPart.transform.eulerAngles = new Vector3(0, 270, 0);
			leftPart.transform.position = new Vector3(7.5f, 0, -12 - n * 8);
			leftPart.transform.parent = leftParts.transform;
		}
		// 右側に並べる
		for(int m = 0; m < rightPartsIdList.Count; ++m){
			string f = "righ0" + rightPartsIdList[m].ToString();
			GameObject rightPart = Instantiate(righGoDict[f]) as GameObject;
			rightPart.transform.eulerAngles = new Vector3(0, 90, 0);
			rightPart.transform.position = new Vector3(-7.5f, 0f, -12 - m * 8);
			rightPart.transform.parent = rightParts.transform;
		}
		
		// 必要なパーツは全部 GameObjectになった
		
		// Stageマスにまとめる
		GameObject areaObj = new GameObject("Area2");
		
		// 全部Stageマスの子にする
		road.transform.parent = areaObj.transform;
		leftParts.transform.parent = areaObj.transform;
		rightParts.transform.parent = areaObj.transform;
		
		return areaObj;
	}


/// <summary>
/// ステージの作成(旧：テスト用)
/// </summary>
	StageBean MakeTest1()
	{
		// 敵の生成
		
		////////// 第１エリアの敵
		MapEnemyInfo testEnemyInfo = new MapEnemyInfo();
		// Builds a fixed two-area StageBean without DataConverter: one regular enemy in the first
		// area and one boss in the second, both with enemy id 1 and no drop.
		testEnemyInfo.EnemyMId = 1;
		testEnemyInfo.Type = MapEnemyInfo.EnemyType.Type_Enemy;
		testEnemyInfo.x = 0;
		testEnemyInfo.y = 2;
		testEnemyInfo.DropItemType = DropItemType.non;
		testEnemyInfo.DropItemParam = 1;
		StageEnemyBean testStageEnemyBean1 = new StageEnemyBean(testEnemyInfo, new Vector3(1.5f, 0f, -1.8f), Vector3.zero);
		List<StageEnemyBean> testAreaEnemyList1 = new List<StageEnemyBean>();
		testAreaEnemyList1.Add(testStageEnemyBean1);
		AreaBean testAreaBean = new AreaBean(2,99,testAreaEnemyList1);
		
		
		////////// 第２エリアの敵
		MapEnemyInfo testEnemyInfo2 = new MapEnemyInfo();
		testEnemyInfo2.EnemyMId = 1;
		testEnemyInfo2.Type = MapEnemyInfo.EnemyType.Type_Boss;
		testEnemyInfo2.x = 0;
		testEnemyInfo2.y = 2;
		testEnemyInfo2.DropItemType = DropItemType.non;
		testEnemyInfo2.DropItemParam = 1;
		StageEnemyBean testStageEnemyBean2 = new StageEnemyBean(testEnemyInfo2, new Vector3(0, 0, -1.7f), Vector3.zero);
		List<StageEnemyBean> testAreaEnemyList2 = new List<StageEnemyBean>();
		testAreaEnemyList2.Add(testStageEnemyBean2);
		AreaBean testAreaBean2 = new AreaBean(2,70,testAreaEnemyList2);
		
		
		////////// ステージ情報 
		List<AreaBean> testStageAreaList = new List<AreaBean>();
		testStageAreaList.Add(testAreaBean);
		testStageAreaList.Add(testAreaBean2);
		StageBean testStageBean = new StageBean(0, "01_1", testStageAreaList);

		return testStageBean;
	}
/// <summary>
/// ステージの作成(旧：テスト用)
/// </summary>
	StageBean MakeTestStageData()
	{
		// 敵の生成

		////////// 第１エリアの敵
		MapEnemyInfo testEnemyInfo = new MapEnemyInfo();
		testEnemyInfo.EnemyMId = 1;
		testEnemyInfo.Type = MapEnemyInfo.EnemyType.Type_Enemy;
		testEnemyInfo.x = 0;
		testEnemyInfo.y = 2;
		testEnemyInfo.DropItemType = DropItemType.non;
		testEnemyInfo.DropItemParam = 1;
		
		MapEnemyInfo testEnemyInfoBoss = new MapEnemyInfo();
		testEnemyInfoBoss.EnemyMId = 1;
		testEnemyInfoBoss.Type = MapEnemyInfo.EnemyType.Type_Boss;
		testEnemyInfoBoss.x = 0;
		testEnemyInfoBoss.y = 2;
		testEnemyInfoBoss.DropItemType = DropItemType.non;
		testEnemyInfoBoss.DropItemParam = 1;
		List<StageEnemyBean> testAreaEnemyList1 = new List<StageEnemyBean>();
		
		for(int n = 0; n < 2; ++n){
			for(int m = 0; m < 2; ++m){
				// Fills a 2 by 2 grid with x at 1.5 or 0.5 and z at -1 or -0.3, giving four
				// regular enemies in the first area.
				StageEnemyBean testStageEnemyBean1 = new StageEnemyBean(testEnemyInfo, new Vector3(1.5f - m * 1, 0f, -1f + n * 0.7f), Vector3.zero);
				testAreaEnemyList1.Add(testStageEnemyBean1);
			}
		}
		AreaBean testAreaBean = new AreaBean(1,99,testAreaEnemyList1);


		////////// 第２エリアの敵
		StageEnemyBean testStageRightEnemyBean = new StageEnemyBean(testEnemyInfo, new Vector3(1f, 0f, -0.5f), Vector3.zero);
		StageEnemyBean testStageLeftEnemyBean = new StageEnemyBean(testEnemyInfo, new Vector3(-1f, 0f, -0.5f), Vector3.zero);
		StageEnemyBean testStageEnemyBean2 = new StageEnemyBean(testEnemyInfoBoss, new Vector3(0, 0, -1.7f), Vector3.zero);
		List<StageEnemyBean> testAreaEnemyList2 = new List<StageEnemyBean>();
		testAreaEnemyList2.Add(testStageRightEnemyBean);
		// Second area: a boss at z -1.7 between regular enemies at x 1 and -1.
		testAreaEnemyList2.Add(testStageEnemyBean2);
		testAreaEnemyList2.Add(testStageLeftEnemyBean);
		AreaBean testAreaBean2 = new AreaBean(2,70,testAreaEnemyList2);
		

		
		////////// 第３エリアの敵
		StageEnemyBean testStageEnemyBean11 = new StageEnemyBean(testEnemyInfo, new Vector3(1.1f, 0f, -1.8f), Vector3.zero);
		StageEnemyBean testStageEnemyBean12 = new StageEnemyBean(testEnemyInfo, new Vector3(-1.1f, 0f, -1.8f), Vector3.zero);
		StageEnemyBean testStageEnemyBean13 = new StageEnemyBean(testEnemyInfo, new Vector3(0.5f, 0, 0f), Vector3.zero);
		StageEnemyBean testStageEnemyBean14 = new StageEnemyBean(testEnemyInfo, new Vector3(-0.5f, 0f, 0f), Vector3.zero);
		StageEnemyBean testStageEnemyBean5 = new StageEnemyBean(testEnemyInfoBoss, new Vector3(0, 0, -1f), Vector3.zero);
		List<StageEnemyBean> testAreaEnemyList3 = new List<StageEnemyBean>();
		testAreaEnemyList3.Add(testStageEnemyBean11);
		testAreaEnemyList3.Add(testStageEnemyBean12);
		testAreaEnemyList3.Add(testStageEnemyBean13);
		testAreaEnemyList3.Add(testStageEnemyBean14);
		testAreaEnemyList3.Add(testStageEnemyBean5);
		// Third area: four regular enemies around a boss at the centre.
		AreaBean testAreaBean3 = new AreaBean(3,80,testAreaEnemyList3);
		

		////////// ステージ情報 
		List<AreaBean> testStageAreaList = new List<AreaBean>();
		testStageAreaList.Add(testAreaBean);
		testStageAreaList.Add(testAreaBean2);
		testStageAreaList.Add(testAreaBean3);
		StageBean testStageBean = new StageBean(0, "01_1", testStageAreaList);
		testStageBean.MapId = "01_1";

		return testStageBean;
	}
}
