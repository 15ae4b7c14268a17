/*
 * Spawns the enemy models of the current stage area and registers them for battle. Start publishes
 * this instance through Container.EnemyMaker. Init reads the area's enemy list and passes it to
 * RegistEnemy, which runs the pipeline in order. It clears the per-map enemy info and builds a
 * name-keyed dictionary of body and head models, recording each enemy's info under its body name.
 * It then adds animation clips and attaches one controller type per enemy by connection mode.
 * Finally it adds a colour-change component and stores the dictionary in MonsterModelManager.
 */
using UnityEngine;
using System.Collections.Generic;
using static Mirabex.Data;


public class EnemyMaker : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		Container.EnemyMaker = this;
	}
	
	public void Init()
	{
		// Init does nothing with the list itself; it only forwards the current area's enemies to
		// the registration pipeline.
		var list = StageManager.GetInstance().GetCurrentAreaBean().EnemyBeanList;

		RegistEnemy(list);
	}

	public void RegistEnemy(List<StageEnemyBean> list)
	{
        // This is cleared first so the map info holds only the enemies built in this call, since
        // the builders add one entry per spawned body.
        MonsterDataManager.GetInstance().ClearMapEnemyInfo();

        var dict = MakeEnemyModelDictionary(list);
		AddAnimation(dict);
		// Photon is checked before Bluetooth, so Photon wins when both report multiplay; otherwise
		// single-player controllers are used.
		if(Toolbox.PhotonConnector.IsMultiplay)
		{
			AddNtMultiMonsterController(dict);
        }
        else if (Toolbox.BlueToothConnector.IsMultiplay)
        {
            AddMultiMonsterController(dict);
        }
        else
		{
			AddMonsterController(dict);
		}
        // Every enemy body gets a ChangeMaterialColor component after its controller.
        AddChangeMaterialColor(dict);
		MonsterModelManager.GetInstance().SetEnemyModelDictionary(dict);
	} 

	
	
	//テストシーン用
	public List<EnemyModelBean> MakeEnemyModelList(List<StageEnemyBean> list)
	{
		// Builds the same models as MakeEnemyModelDictionary but returns a list and names bodies
		// "zako" plus index. It leaves out the root-mounted head case, the gravity-radius object
		// and the raid stat scaling. It adds map enemy info without clearing it first.
		var enemyModelList = new List<EnemyModelBean>();
		for (int i = 0; i < list.Count; ++i)
		{
			var stageEnemyBean = list[i];
			//エネミーの種類別・IDからDataクラスを作成する。
			var monsterData = DataConverter.GetInstance().MakeMonster(stageEnemyBean.EnemyId,stageEnemyBean.EnemyInfo.Type);
            // Entries whose monster data cannot be made are skipped, but i still advances, so
            // names keep the list index (for example zako0, zako2).
            if (monsterData == null) { continue; }
			
			//モデルを作成
			var body = Toolbox.ObjectManager.LoadAndTextureChange(string.Format("Body{0}{1:d2}{2}"
			, DataCharacterUtility.CharacterSpType(monsterData.ModelSp)
			, monsterData.BodyId
			, (DataCharacterUtility.IsCharacterSpType(monsterData.ModelSp) == true) ? string.Empty : DataCharacterUtility.CharacterBodyType(monsterData.BodyType))
			, monsterData.BodyColorTexture);							
			var head = Toolbox.ObjectManager.LoadAndTextureChange(string.Format("Head{0}{1:d2}"
			, DataCharacterUtility.CharacterSpType(monsterData.ModelSp)
			, monsterData.HeadId)
			, monsterData.HeadColorTexture);	
			
			if (DataCharacterUtility.IsDownloadAccessory(monsterData.ModelAccessory))
            {
                GameObject acs = Toolbox.ObjectManager.CreateObject(string.Format("ModelAccessory{0:00}", DataCharacterUtility.DownloadAccessory(monsterData.ModelAccessory))) as GameObject;
                // The accessory is kept only if the head has an "acs" mount point; otherwise it is
                // destroyed.
                Transform accessoryTran = head.transform.FindChild("acs");

                if (accessoryTran != null)
                {
                    acs.transform.parent = accessoryTran;
                    acs.transform.localPosition = Vector3.zero;
                }
                else
                {
                    DestroyObject(acs);
                }
            }
			
			
			Transform headPos = body.transform.FindChild("reference/root/spine/head");
			head.transform.parent = headPos;
			head.transform.localPosition = Vector3.zero;
			
			
			body.name = "zako"+i.ToString();
			body.transform.position = stageEnemyBean.EnemyPosition;
			body.transform.eulerAngles = stageEnemyBean.EnemyRotation;
			body.tag = TagManager.GetInstance().GetTagName(Tag.Enemy);
			
			
			// calculate way of scale #
			float useModelItemHeadScale = 1 / monsterData.BodyScale * monsterData.HeadScale;
			// Head local scale is HeadScale / BodyScale, so the head's world scale equals
			// HeadScale once it is parented to the body.
			body.transform.localScale = new Vector3(monsterData.BodyScale, monsterData.BodyScale, monsterData.BodyScale);
			head.transform.localScale = new Vector3(useModelItemHeadScale, useModelItemHeadScale, useModelItemHeadScale);

			Vector3 tempBodyScale			= body.transform.localScale;			
			Vector3 tempHeadScale			= head.transform.localScale;
			Vector3 BattleCharacterScale	= Toolbox.DebugManager.BattleCharacterScale;
			
			// character battle scale
			useModelItemHeadScale = tempHeadScale.x;
			// Unlike the player path, the head's local scale is left as is, so the head follows
			// the battle scale only through its parent. For example, BodyScale 2, HeadScale 1 and
			// battle scale 1.5 give a body of 3, a head local scale of 0.5 and a head world scale
			// of 1.5.
			body.transform.localScale = new Vector3(tempBodyScale.x * BattleCharacterScale.x, tempBodyScale.y * BattleCharacterScale.y, tempBodyScale.z * BattleCharacterScale.z);
			head.transform.localScale = new Vector3(useModelItemHeadScale, useModelItemHeadScale, useModelItemHeadScale);
			
			
			// # calculate way of scale
			
			body.transform.parent = Container.ScreenBattle.transform;
			
			var enemyModelBean = new EnemyModelBean(monsterData,body,head);
			enemyModelList.Add(enemyModelBean);
            MonsterDataManager.GetInstance().AddMapEnemyInfo(body.name, stageEnemyBean.EnemyInfo);
		}
		return enemyModelList;	
	}	
	
	/// <summary>
	/// Dictionary keys are "Zako" plus the input index. Because the index is unique within one
	/// call, Add cannot collide here, and skipped entries leave gaps such as Zako0, Zako2.
	/// </summary>
	public Dictionary<string, EnemyModelBean> MakeEnemyModelDictionary(List<StageEnemyBean> list)
	{
		 var enemyModelDict = new Dictionary<string, EnemyModelBean>();
		for (int i = 0; i < list.Count; ++i)
		{
			StageEnemyBean enemyDataFromList = list[i];
			//エネミーの種類別・IDからDataクラスを作成する。
			MonsterData monsterData = DataConverter.GetInstance().MakeMonster(enemyDataFromList.EnemyId,enemyDataFromList.EnemyInfo.Type);
            // Entries whose monster data cannot be made produce no model and no map info.
            if (monsterData == null) { continue; }
			
			//モデルを作成
			var body = Toolbox.ObjectManager.LoadAndTextureChange(string.Format("Body{0}{1:d2}{2}"
			, DataCharacterUtility.CharacterSpType(monsterData.ModelSp)
			, monsterData.BodyId
			, (DataCharacterUtility.IsCharacterSpType(monsterData.ModelSp) == true) ? string.Empty : DataCharacterUtility.CharacterBodyType(monsterData.BodyType))
			, monsterData.BodyColorTexture);							
			var head = Toolbox.ObjectManager.LoadAndTextureChange(string.Format("Head{0}{1:d2}"
			, DataCharacterUtility.CharacterSpType(monsterData.ModelSp)
			, monsterData.HeadId)
			, monsterData.HeadColorTexture);	
			
			if (DataCharacterUtility.IsDownloadAccessory(monsterData.ModelAccessory))
            {
                GameObject acs = Toolbox.ObjectManager.CreateObject(string.Format("ModelAccessory{0:00}", DataCharacterUtility.DownloadAccessory(monsterData.ModelAccessory))) as GameObject;
                Transform accessoryTran = head.transform.FindChild("acs");

                if (accessoryTran != null)
                {
                    acs.transform.parent = accessoryTran;
                    acs.transform.localPosition = Vector3.zero;
                }
                else
                {
                    DestroyObject(acs);
                }
            }


            // For the DesignBody_ZakoKemono body type the head is parented to the skeleton root
            // instead of the head bone, and it is deactivated after scaling below.
            Transform headPos = body.transform.FindChild("reference/root/spine/head");
			// 胴ボスは生首
			if (monsterData.BodyType == EnemyParam.DesignBody_ZakoKemono) {
				headPos = body.transform.FindChild("reference/root");
			}
			 head.transform.parent = headPos; // attach head to body
			head.transform.localPosition = Vector3.zero;
		   
			
			body.name = "Zako"+i.ToString();
			body.transform.position = enemyDataFromList.EnemyPosition;
			body.transform.eulerAngles = enemyDataFromList.EnemyRotation;
			body.tag = TagManager.GetInstance().GetTagName(Tag.Enemy);
			
			
			// calculate way of scale #
			float useModelItemHeadScale = 1 / monsterData.BodyScale * monsterData.HeadScale;
			body.transform.localScale = new Vector3(monsterData.BodyScale, monsterData.BodyScale, monsterData.BodyScale);
			head.transform.localScale = new Vector3(useModelItemHeadScale, useModelItemHeadScale, useModelItemHeadScale);
			// 胴ボスは生首
			if (monsterData.BodyType == EnemyParam.DesignBody_ZakoKemono) {
				// The hidden head is still scaled and stored in the bean, so later code that
				// touches bean.Head still finds it.
				head.SetActive(false);
			}
			
			
			Vector3 tempBodyScale			= body.transform.localScale;			
			Vector3 tempHeadScale			= head.transform.localScale;
			Vector3 BattleCharacterScale	= Toolbox.DebugManager.BattleCharacterScale;
			
			// character battle scale
			useModelItemHeadScale = tempHeadScale.x;
			// The head's local scale stays HeadScale / BodyScale; only the body takes the per-axis
			// battle scale.
			body.transform.localScale = new Vector3(tempBodyScale.x * BattleCharacterScale.x, tempBodyScale.y * BattleCharacterScale.y, tempBodyScale.z * BattleCharacterScale.z);
			head.transform.localScale = new Vector3(useModelItemHeadScale, useModelItemHeadScale, useModelItemHeadScale);
			
			// # calculate way of scale
			if (monsterData.GravityRadius > 0)
			{
				// Only monsters with a positive GravityRadius get the "e0410" object. It is
				// centred on the body with local scale GravityRadius / 2, so a radius of 4 gives
				// 2. As a child of the already scaled body, its world size also carries the body's
				// scale.
				GameObject gravityRadius = (Toolbox.ObjectManager.CreateObject("e0410") as GameObject);
				gravityRadius.transform.parent = body.transform;
				gravityRadius.transform.localPosition = Vector3.zero;
				gravityRadius.transform.localRotation = Quaternion.identity;
				gravityRadius.transform.localScale = new Vector3(monsterData.GravityRadius/2, monsterData.GravityRadius / 2, monsterData.GravityRadius / 2);
			}
			
			// Reparenting keeps the world position and rotation set from the stage entry above.
			body.transform.parent = Container.ScreenBattle.transform;

            // Raid event bosses get MaxHp and Attack multiplied by the stage rates and truncated
            // to int; MaxHp 1000 at HpRate 1.5 becomes 1500. CurrentHp comes straight from the
            // stage entry. The monster data is changed before it goes into the bean.
            if (SelectQuestInfo.IsRaidEventQuest && monsterData is BossData)
            {
                float maxHp = monsterData.MaxHp * enemyDataFromList.HpRate;
                float attack = monsterData.Attack * enemyDataFromList.AttackRate;
                monsterData.MaxHp = (int)maxHp;
                monsterData.CurrentHp = enemyDataFromList.CurrentHp;
                monsterData.Attack = (int)attack;
            }

			var enemyModelBean = new EnemyModelBean(monsterData,body,head);
			
			// The same body name keys both the model dictionary and the map enemy info.
			enemyModelDict.Add(body.name, enemyModelBean);
			MonsterDataManager.GetInstance().AddMapEnemyInfo(body.name, enemyDataFromList.EnemyInfo);
		}
		return enemyModelDict;
	}
	
	/// <summary>
	/// Ensures each body and head has an Animation component, then adds its clips. The clip cache
	/// is shared across all enemies of the call.
	/// </summary>
	private void AddAnimation(List<EnemyModelBean> list) 
	{
		Dictionary<string, AnimationClip> animDict = new Dictionary<string, AnimationClip>();
		foreach (EnemyModelBean bean in list)
		{
            MonsterData data = bean.MonsterData;

            if (bean.Body.GetComponent<Animation>() == null)
            {
                bean.Body.AddComponent<Animation>();
            }

            if (bean.Head.GetComponent<Animation>() == null)
            {
                bean.Head.AddComponent<Animation>();
            }

            for (int i = 0; i < data.GetBodyAnimationNameNum(); ++i)
            {
                string key = data.GetBodyAnimationName((AnimationNameEnemyBody)i);
                // Empty animation names are skipped before any load is attempted.
                if (key == string.Empty) { continue; }
                if (!animDict.ContainsKey(key))
                {
                    animDict.Add(key, Toolbox.ObjectManager.CreateObject(key) as AnimationClip);
                }
                // A null clip stays cached under its name and is never retried, so every later
                // enemy using that name skips it too.
                if (animDict[key] == null) { continue; }
                bean.Body.animation.AddClip(animDict[key], key);
            }

            for (int i = 0; i < data.GetHeadAnimationNameNum(); ++i)
            {
                string key = data.GetHeadAnimationName((AnimationNameEnemyHead)i);
                if (key == string.Empty) {continue; }
                if (!animDict.ContainsKey(key))
                {
                    animDict.Add(key, Toolbox.ObjectManager.CreateObject(key) as AnimationClip);
                }

                if (animDict[key] == null) { continue; }
                bean.Head.animation.AddClip(animDict[key], key);
            }
		}
	}
	
	/// <summary>
	/// Flattens the dictionary values in enumeration order and reuses the list overload.
	/// </summary>
	public void AddAnimation(Dictionary<string, EnemyModelBean> dict)
	{
		List<EnemyModelBean> modelList = new List<EnemyModelBean>();
		foreach (KeyValuePair<string, EnemyModelBean> pair in dict)
		{
			modelList.Add(pair.Value);
		}
		AddAnimation(modelList);
	}
	
	/// <summary>
	/// Each body gets a single-player monster controller set up with its own MonsterData.
	/// </summary>
	private void AddMonsterController(List<EnemyModelBean> list)
	{
		foreach (EnemyModelBean bean in list)
		{
			MonsterController controller = bean.Body.AddComponent<MonsterController>();
			controller.SetMonsterParamter(bean.MonsterData);
		}
	}
	/// <summary>
	/// This is the dictionary form used by RegistEnemy; unlike the player side, no enemy is flagged
	/// as host.
	/// </summary>
	private void AddMonsterController(Dictionary<string, EnemyModelBean> dict)
	{
		foreach (KeyValuePair<string, EnemyModelBean> pair in dict)
		{
			EnemyModelBean bean = pair.Value;
			MonsterController controller = bean.Body.AddComponent<MonsterController>();
			controller.SetMonsterParamter(bean.MonsterData);
		}
	}
	
	/// <summary>
	/// The Photon path gives each body a network monster controller.
	/// </summary>
	public void AddNtMultiMonsterController(Dictionary<string, EnemyModelBean> dict)
	{
		foreach (KeyValuePair<string,EnemyModelBean> pair in dict)
		{
			EnemyModelBean bean = pair.Value;
			NetworkMultiMonsterController controller = bean.Body.AddComponent<NetworkMultiMonsterController>();
			controller.SetMonsterParamter(bean.MonsterData);
		}
	}
	/// <summary>
	/// The Bluetooth path gives each body a multiplayer monster controller.
	/// </summary>
	public void AddMultiMonsterController(Dictionary<string, EnemyModelBean> dict)
	{
		foreach (KeyValuePair<string,EnemyModelBean> pair in dict)
		{
			EnemyModelBean bean = pair.Value;
			MultiMonsterController controller = bean.Body.AddComponent<MultiMonsterController>();
			controller.SetMonsterParamter(bean.MonsterData);
		}
	}

    /// <summary>
    /// Only bodies receive ChangeMaterialColor; heads are left as they are.
    /// </summary>
    public void AddChangeMaterialColor(Dictionary<string, EnemyModelBean> dict)
    {
        foreach (KeyValuePair<string, EnemyModelBean> pair in dict)
        {
            EnemyModelBean bean = pair.Value;
            bean.Body.AddComponent<ChangeMaterialColor>();
        }
    }
}
