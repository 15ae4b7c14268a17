/*
 * Keeps the shared state of a multiplayer battle: a seed that drives the damage-wall direction
 * table and the warp setup, records of enemies and shields that died during sync, and the player
 * numbers from matchmaking. GetMultiPlayBattleSyncData packs the local players, monsters, items,
 * turn owner, shared HP and seed into one sync object. ApplyMultiPlayCharacterSyncData takes such
 * an object from the host and moves the local players, HP, enemies, shields and items to match it.
 * SyncEnemy runs inside that apply step: it compares the host's enemy list with the local models,
 * then kills, revives or updates enemies, using the dead and broken records to rebuild what it
 * revives. SetSeed or GenerateSeed must run before the first direction value is read.
 */
using System.Collections.Generic;
using System;
using static Mirabex.Data;

public class MultiPlayManager : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Revive records for enemies killed during sync, keyed by the enemy name prefix plus the stage
    /// list index; a later revive rebuilds the enemy from its record.
    /// </summary>
    private Dictionary<string, EnemyReviveBean> deadEnemyDict = new Dictionary<string, EnemyReviveBean>();
    /// <summary>
    /// Revive records for shields broken during sync, keyed by the shield name prefix plus the
    /// shield number.
    /// </summary>
    private Dictionary<string, ShieldReviveBean> brokenShieldDict = new Dictionary<string, ShieldReviveBean>();
    /// <summary>
    /// Player numbers in MultiPlayers order; stays null until InitPlayerNumberList runs, which
    /// SetPlayerNumber triggers when needed.
    /// </summary>
    private List<int> playerNumberList;

    private MultiPlayManager()
    {
    }

    /// <summary>
    /// Single shared instance, created when the class is first used and returned by GetInstance.
    /// </summary>
    private static MultiPlayManager instance = new MultiPlayManager();

    /// <summary>
    /// Seed shared by host and guests, so all of them build the same direction table and warp
    /// setup.
    /// </summary>
    private int seed;

    // ダメージギミックで回す方向をここで決める
    private List<int> dwallDirectionList;

    /// <summary>
    /// Read position in dwallDirectionList; reset to 0 whenever the table is rebuilt.
    /// </summary>
    private int index;

    /// <summary>
    /// Rebuilds the 128-entry direction table from seed, so any two clients with the same seed get
    /// the same sequence and start reading it from the beginning.
    /// </summary>
    private void MakeDirectionList()
    {
        dwallDirectionList = new List<int>();
        index = 0;

        // Seeding Unity's global generator here also resets it for any other code that draws from
        // UnityEngine.Random afterwards.
        UnityEngine.Random.seed = seed;

        for (int i = 0; i < 128; i++)
        {
            // The int overload of Range excludes its upper bound, so each entry is 1, 2, 3 or 4.
            int value = UnityEngine.Random.Range(1, 5);
            dwallDirectionList.Add(value);
        }
    }

    public static MultiPlayManager GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// Returns the next table entry and advances, so the sequence repeats every 128 calls. SetSeed
    /// or GenerateSeed must run first; before that the table is null.
    /// </summary>
    public int GetDamageWallDirectionRandomValue()
    {
        int value = dwallDirectionList[index];
        index++;

        // With 128 entries, reading entry 127 makes index 128, which passes this test and wraps it
        // to 0.
        if (index + 1 > dwallDirectionList.Count)
        {
            index = 0;
        }

        return value;
    }

    /// <summary>
    /// Adopts a seed received from elsewhere, then rebuilds the direction table and reinitialises
    /// the warp controller with it; both steps follow every seed change to keep clients in step.
    /// </summary>
    public void SetSeed(int seed)
    {
        this.seed = seed;
        this.MakeDirectionList();
        WarpController.Instance.Init(this.seed);
    }

    public int GetSeed()
    {
        return this.seed;
    }

    /// <summary>
    /// Picks a fresh seed from the clock, then sets up the same tables as SetSeed;
    /// GetMultiPlayBattleSyncData later ships this seed to other clients.
    /// </summary>
    public void GenerateSeed()
    {
        // In the default unchecked context the explicit long-to-int cast keeps only the low 32
        // bits of the tick count, so the seed may be negative.
        seed = (int) System.DateTime.Now.Ticks;
        this.MakeDirectionList();
        WarpController.Instance.Init(this.seed);
    }

    /// <summary>
    /// Records a dead enemy for later revival. The name must equal the enemy name prefix plus an
    /// index into the current area's enemy list. The record takes that entry's enemy ID and type,
    /// plus the given pose and HP gauge number. A name that matches no entry stores nothing, and
    /// recording the same name again replaces the earlier record.
    /// </summary>
    public void AddDeadEnemy(string name, UnityEngine.Vector3 position, UnityEngine.Vector3 rotation, int hpGaugeNo)
    {
        EnemyReviveBean bean = null;
        AreaBean area = StageManager.GetInstance().GetCurrentAreaBean();
        for (int i = 0; i < area.EnemyBeanList.Count; i++ )
        {
            StageEnemyBean stageEnemyBean = area.EnemyBeanList[i];
            string enemyName = GameConst.EnemyNamePrefix + i.ToString();
            if (enemyName.Equals(name))
            {
                bean = new EnemyReviveBean();
                bean.Name = enemyName;
                bean.EnemyId = stageEnemyBean.EnemyId;
                bean.EnemyType = stageEnemyBean.EnemyInfo.Type;
                bean.Position = new UnityEngine.Vector3d(position);
                bean.Rotation = new UnityEngine.Vector3d(rotation);
                bean.HpGaugeNo = hpGaugeNo;

                if (deadEnemyDict.ContainsKey(enemyName))
                {
                    deadEnemyDict[enemyName] = bean;
                }else
                {
                    deadEnemyDict.Add(enemyName, bean);
                }
            }
        }
    }

    /// <summary>
    /// Records a broken shield for later revival. Each boss entry in the current area is rebuilt
    /// through MakeMonster to learn its ShieldNum, and the name is compared with the shield prefix
    /// plus 0 up to ShieldNum minus 1; with ShieldNum 3, names ending in 0, 1 or 2 match. A match
    /// stores the pose with an EnemyId of -1, and a repeated name replaces the earlier record.
    /// </summary>
    public void AddBrokenShield(string name, UnityEngine.Vector3 position, UnityEngine.Vector3 rotation)
    {
        ShieldReviveBean bean = null;
        AreaBean area = StageManager.GetInstance().GetCurrentAreaBean();

        for (int i = 0; i < area.EnemyBeanList.Count; i++)
        {
            StageEnemyBean stageEnemyBean = area.EnemyBeanList[i];

            if (stageEnemyBean.EnemyInfo.Type == QuestMapParamUnit.MapEnemyInfo.EnemyType.Type_Boss){

                MonsterData monsterData = DataConverter.GetInstance().MakeMonster(stageEnemyBean.EnemyId, stageEnemyBean.EnemyInfo.Type);
                // MakeMonster must return a BasicBossData for boss entries; otherwise the cast
                // throws.
                BasicBossData bossData = (BasicBossData)monsterData;

                for (int j = 0; j < bossData.ShieldNum; j++)
                {
                    string shieldName = GameConst.ShieldNamePrefix + j.ToString();
                    if (name.Equals(shieldName))
                    {
                        bean = new ShieldReviveBean();
                        bean.Name = shieldName;
                        bean.EnemyId = -1;
                        bean.Position = new UnityEngine.Vector3d(position);
                        bean.Rotation = new UnityEngine.Vector3d(rotation);

                        if (brokenShieldDict.ContainsKey(shieldName))
                        {
                            brokenShieldDict[shieldName] = bean;
                        }
                        else
                        {
                            brokenShieldDict.Add(shieldName, bean);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Drops all dead-enemy records, so later syncs can no longer revive those enemies.
    /// </summary>
    public void ClearDeadEnemy()
    {
        deadEnemyDict = new Dictionary<string, EnemyReviveBean>();
    }

    /// <summary>
    /// Drops all broken-shield records, so later syncs cannot rebuild those shields.
    /// </summary>
    public void ClearBrokenShield()
    {
        brokenShieldDict = new Dictionary<string, ShieldReviveBean>();
    }

    /// <summary>
    /// Builds the snapshot sent to other clients: players, monsters and items, plus the current
    /// character index, the shared HP and the seed. Players and monsters share BattleCharacters
    /// keyed by body name, so a player and a monster with the same name would make Dictionary.Add
    /// throw.
    /// </summary>
    public MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> GetMultiPlayBattleSyncData()
    {
        MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> dict = new MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData>();

        MakeMultiPlayCharacterSyncData(dict);
        MakeMultiPlayMonsterSyncData(dict);
        MakeMultiPlayItemSyncData (dict);
        dict.Player = MultiTurnManager.GetInstance().GetCurrentCharacterIndex();
        dict.Hp = HpManager.GetInstance().GetCurrentHp ();
        dict.Seed = seed;

        return dict;
    }

    /// <summary>
    /// Carries only the current player index, which MultiTurnManager reads from the Bluetooth sync
    /// data.
    /// </summary>
    public MultiplayBattleStopData GetMultiPlayBattleStopData()
    {
        MultiplayBattleStopData data = new MultiplayBattleStopData()
        {
            Player = MultiTurnManager.GetInstance().GetCurrentPlayerIndex()
        };

        return data;
    }

    /// <summary>
    /// Stores, for each local player model under its body name, its position, current HP and
    /// special turn value.
    /// </summary>
    private void MakeMultiPlayCharacterSyncData(MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> dict)
    {
        if (dict == null)
        {
            dict = new MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData>();
        }

        List<CharacterModelBean> characterBeanList = UserModelManager.GetInstance().GetPlayerModelList();
        foreach (CharacterModelBean bean in characterBeanList)
        {
            MultiplayCharacterData data = new MultiplayCharacterData(
                new UnityEngine.Vector3d(bean.Body.transform.position), bean.CharacterData.CurrentHp,
                bean.CharacterData.SpecialTurn
            );

            dict.BattleCharacters.Add(bean.Body.name, data);
        }
    }

    /// <summary>
    /// Stores each monster model under its body name, with its position, current HP and attack-turn
    /// progress.
    /// </summary>
    private void MakeMultiPlayMonsterSyncData(MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> dict)
    {
        if (dict == null)
        {
            dict = new MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData>();
        }

        Dictionary<string, EnemyModelBean> monsterModelDictionary = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
        foreach (KeyValuePair<string, EnemyModelBean> pair in monsterModelDictionary)
        {
            EnemyModelBean bean = pair.Value;
            UnityEngine.Vector3d position = new UnityEngine.Vector3d(bean.Body.transform.position);

            if (bean.MonsterData is ShieldData)
            {
                // Shields are always sent with height 0.
                position.y = 0;
            }

            // Shields have no attack-turn data, so they get a one-entry list holding 0 and index
            // 0; the receiver in SyncEnemy skips these fields for shields as well.
            int[] spendTurnlist = new int[1];
            int index = 0;
            if (!(bean.MonsterData is ShieldData))
            {
                spendTurnlist = bean.MonsterData.EnemyAttackTurn.SpendTurnList;
                index = bean.MonsterData.EnemyAttackTurn.Index;
            }
            MultiplayCharacterData data = new MultiplayCharacterData(position, bean.MonsterData.CurrentHp, spendTurnlist,
                index);

            dict.BattleCharacters.Add(bean.Body.name, data);
        }
    }

    /// <summary>
    /// Stores each stage item under its item dictionary key, with its object name, position, item
    /// ID and IsNew flag.
    /// </summary>
    private void MakeMultiPlayItemSyncData(MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> dict)
    {
        if (dict == null)
        {
            dict = new MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData>();
        }

        Dictionary<string, ItemModelBean> itemDictionary = ItemManager.GetInstance().GetCurrentItemDictionary();
        foreach (KeyValuePair<string, ItemModelBean> pair in itemDictionary)
        {
            ItemModelBean bean = pair.Value;

            MultiplayItemData data = new MultiplayItemData(bean.Item.name, new UnityEngine.Vector3d(bean.Item.transform.position), bean.ItemData.Id, 1, bean.IsNew);
            dict.BattleItem.Add(pair.Key, data);
        }
    }

    /// <summary>
    /// Makes the local enemies match the host snapshot. It first drops some boss models so they can
    /// be rebuilt. Then it sorts each shield and enemy name into dead, revived or alive by
    /// comparing local models with host entries. Dead ones are killed and recorded, revived ones
    /// are rebuilt from those records, and all alive ones take the host's HP and attack-turn
    /// progress. Last, the enemy turn order is rebuilt from the alive list.
    /// </summary>
    private void SyncEnemy(MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> hostDict)
    {
        AreaBean area = StageManager.GetInstance().GetCurrentAreaBean();
        Dictionary<string, EnemyModelBean> monsterModelDictionary = MonsterModelManager.GetInstance().GetEnemyModelDictionary();

        List<string> deadEnemyList = new List<string>();
        List<string> revivedEnemyList = new List<string>();
        List<string> aliveEnemyList = new List<string>();

        //BOSS用の処理
        foreach (KeyValuePair<string, EnemyReviveBean> pair in deadEnemyDict)
        {
            // A boss that died locally but that the host still reports with HP above 0 is removed
            // and destroyed when its controller is in Dead or REST. Without a local model, the
            // name then falls into the revived list below and is rebuilt from deadEnemyDict.
            if (MonsterModelManager.GetInstance().GetEnemyModelBean(pair.Key) != null)
            {
                EnemyModelBean bean = MonsterModelManager.GetInstance().GetEnemyModelBean(pair.Key);
                if (bean.MonsterData is BossData)//bossのとき
                {
                    MultiMonsterController cont = MonsterDataManager.GetInstance().GetMultiMonsterController(pair.Key);

                    if (hostDict.BattleCharacters.ContainsKey(pair.Key))
                    {
                        if (hostDict.BattleCharacters[pair.Key].HP > 0)//hostのキャラがしんでいないなら
                        {
                            if(cont.GetMyState()==MultiEnemyState.Dead || cont.GetMyState() == MONSTER_STATUS.REST)
                            //攻撃後のDelay中用と防御形態のReturnWaitTimeの時の処理
                            {
                                MonsterModelManager.GetInstance().RemoveEnemyModelBean(pair.Key);
                                // Re-read after the removal so the name checks below see this boss
                                // as missing.
                                monsterModelDictionary = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
                                UnityEngine.Object.Destroy(bean.Body);
                            }
                        }
                    }
                }
            }
        }

        // One placeholder per shield of each boss in the area; only the count is used, to form
        // shield names. Two bosses with 3 shields each give names ending in 0 to 5.
        List<StageEnemyBean> allEnemyBeanList = new List<StageEnemyBean>();
        for (int i = 0; i < area.EnemyBeanList.Count; i++)
        {
            StageEnemyBean stageEnemyBean = area.EnemyBeanList[i];

            if (stageEnemyBean.EnemyInfo.Type == QuestMapParamUnit.MapEnemyInfo.EnemyType.Type_Boss)
            {
                MonsterData monsterData = DataConverter.GetInstance().MakeMonster(stageEnemyBean.EnemyId, stageEnemyBean.EnemyInfo.Type);
                BasicBossData bossData = (BasicBossData)monsterData;

                for (int j = 0; j < bossData.ShieldNum; j++)
                {
                    QuestMapParamUnit.MapEnemyInfo enemyInfo = new QuestMapParamUnit.MapEnemyInfo();
                    enemyInfo.EnemyMId = -1;
                    StageEnemyBean shieldData = new StageEnemyBean(enemyInfo, UnityEngine.Vector3.zero, UnityEngine.Vector3.zero); 

                    allEnemyBeanList.Add(shieldData);
                }
            }
        }

        // Same rule here for shields and below for enemies: a local model with no host entry is
        // dead, and a host entry with no local model is revived. When both exist the name is
        // alive, unless the local monster is BossData and the host HP is 0 or less, which counts
        // as dead. A name in neither is ignored.
        for (int i = 0; i < allEnemyBeanList.Count; i++)
        {
            var shieldName = GameConst.ShieldNamePrefix + i.ToString();
            if (monsterModelDictionary.ContainsKey(shieldName) && hostDict.BattleCharacters.ContainsKey(shieldName) == false)
            {
                deadEnemyList.Add(shieldName);
            }

            if (monsterModelDictionary.ContainsKey(shieldName) == false && hostDict.BattleCharacters.ContainsKey(shieldName))
            {
                revivedEnemyList.Add(shieldName);
            }

            if (monsterModelDictionary.ContainsKey(shieldName) && hostDict.BattleCharacters.ContainsKey(shieldName))
            {
                EnemyModelBean shieldBean = monsterModelDictionary[shieldName];

                if (shieldBean.MonsterData is BossData && hostDict.BattleCharacters[shieldName].HP <= 0)
                {
                    deadEnemyList.Add(shieldName);
                }
                else
                {
                    aliveEnemyList.Add(shieldName);
                }
            }
        }

        // Example: local models exist for prefix+0 and prefix+1, and host entries for prefix+1
        // with HP 50 and for prefix+2. Then prefix+0 is dead, prefix+2 is revived, and prefix+1 is
        // alive and gets HP 50 in the alive pass.
        for (int i = 0; i < area.EnemyBeanList.Count; i++)
        {
            string enemyName = GameConst.EnemyNamePrefix + i.ToString();
            if (monsterModelDictionary.ContainsKey(enemyName) && hostDict.BattleCharacters.ContainsKey(enemyName) == false)
            {
                deadEnemyList.Add(enemyName);
            }

            if (monsterModelDictionary.ContainsKey(enemyName) == false && hostDict.BattleCharacters.ContainsKey(enemyName))
            {
                revivedEnemyList.Add(enemyName);
            }

            if (monsterModelDictionary.ContainsKey(enemyName) && hostDict.BattleCharacters.ContainsKey(enemyName))
            {
                EnemyModelBean enemyBean = monsterModelDictionary[enemyName];

                if (enemyBean.MonsterData is BossData && hostDict.BattleCharacters[enemyName].HP <= 0)
                {
                    deadEnemyList.Add(enemyName);
                }
                else
                {
                    aliveEnemyList.Add(enemyName);
                }
            }
        }

        // Kills each dead enemy locally: ForceDead is set and the body receives damage equal to
        // its remaining HP. The enemy is then recorded for revival and taken out of the turn
        // order.
        foreach (string deadEnemyName in deadEnemyList)
        {
            EnemyModelBean bean = monsterModelDictionary[deadEnemyName];
            MonsterData monsterData = bean.MonsterData;
            monsterData.ForceDead = true;
            monsterModelDictionary[deadEnemyName].Body.SendMessage("FroceDamageForSyncDead", monsterData.CurrentHp);

            // Unity appends (Clone) to instantiated object names; stripping it gives the
            // prefix-plus-index form that AddDeadEnemy matches.
            string body = monsterModelDictionary[deadEnemyName].Body.name.Replace("(Clone)", string.Empty);

            // Only BasicMinnowData enemies look up a regular HP gauge number; all others record
            // -1.
            int hpGaugeNo = -1;
            if (monsterData is BasicMinnowData)
            {
                hpGaugeNo = EnemyHpGaugeManager.GetInstance().GetGaugeNo(body);
            }

            // Shields go to the broken-shield records under their dictionary key; every other
            // monster goes to the dead-enemy records under its stripped body name.
            if (monsterData is BasicShieldData)
            {
                GetInstance().AddBrokenShield(deadEnemyName, monsterModelDictionary[deadEnemyName].Body.transform.position, monsterModelDictionary[deadEnemyName].Body.transform.eulerAngles);
            }
            else
            {
                GetInstance().AddDeadEnemy(body, monsterModelDictionary[deadEnemyName].Body.transform.position,
                    monsterModelDictionary[deadEnemyName].Body.transform.eulerAngles, hpGaugeNo);
            }

            MultiTurnManager.GetInstance().RemoveEnemy(deadEnemyName);
        }

        // A revived name found in neither record produces no object and is not added to the alive
        // list.
        foreach (string revivedEnemyName in revivedEnemyList)
        {
            // A one-entry dictionary, because the EnemyMaker setup calls below take a dictionary.
            Dictionary<string, EnemyModelBean> reviveEnemyModelDictionary = new Dictionary<string, EnemyModelBean>();

            if (brokenShieldDict.ContainsKey(revivedEnemyName))
            {
                ShieldReviveBean revivedShieldBean = brokenShieldDict[revivedEnemyName];

                Shield shieldData = new Shield();
                // The same int.MaxValue is registered as the shield's info with ShieldManager
                // below.
                shieldData.SetParameter(int.MaxValue);
                UnityEngine.GameObject shieldObject = Toolbox.ObjectManager.CreateObject("Item16_01") as UnityEngine.GameObject;
                shieldObject.name = revivedShieldBean.Name;
                shieldObject.transform.position = (UnityEngine.Vector3)revivedShieldBean.Position;
                shieldObject.transform.eulerAngles = (UnityEngine.Vector3)revivedShieldBean.Rotation;
                ShieldController shieldController = shieldObject.AddComponent<ShieldController>();
                shieldController.SetParameter(shieldData);

                // Reads only the last character as the shield number, so a name ending in 4 gives
                // 4; this covers shield numbers 0 to 9.
                int shieldNum = int.Parse(revivedEnemyName.Substring(revivedEnemyName.Length - 1));

                ShieldManager.GetInstance().AddShieldObject(shieldNum, shieldObject);
                ShieldManager.GetInstance().AddShieldInfo(shieldNum, int.MaxValue);

                EnemyModelBean bean = new EnemyModelBean(shieldData, shieldObject, shieldObject);

                MonsterModelManager.GetInstance().AddEnemyModel(revivedEnemyName, bean);
            }

            // Rebuilds an enemy from its record: body and head are loaded with their color
            // textures, the head goes onto the neck bone, and the pose, name and tag are restored.
            if (deadEnemyDict.ContainsKey(revivedEnemyName))
            {
                EnemyReviveBean bean = deadEnemyDict[revivedEnemyName];

                MonsterData monsterData = DataConverter.GetInstance().MakeMonster(bean.EnemyId, bean.EnemyType);

                // The body prefab name joins the special type, the body ID as two digits and, only
                // for non-special models, the body type; BodyId 5 becomes 05.
                UnityEngine.GameObject body = Toolbox.ObjectManager.LoadAndTextureChange(string.Format("Body{0}{1:d2}{2}",
                    DataCharacterUtility.CharacterSpType(monsterData.ModelSp), 
                    monsterData.BodyId,
                    DataCharacterUtility.IsCharacterSpType(monsterData.ModelSp) ? "" : DataCharacterUtility.CharacterBodyType(monsterData.BodyType)),
                    monsterData.BodyColorTexture);

                UnityEngine.GameObject head = Toolbox.ObjectManager.LoadAndTextureChange(string.Format("Head{0}{1:d2}",
                    DataCharacterUtility.CharacterSpType(monsterData.ModelSp), monsterData.HeadId),
                    monsterData.HeadColorTexture);

                // The accessory needs an acs child on the head; without one it is destroyed again.
                if (DataCharacterUtility.IsDownloadAccessory(monsterData.ModelAccessory))
                {
                    UnityEngine.GameObject model_accessory = Toolbox.ObjectManager.CreateObject(string.Format("ModelAccessory{0:00}", DataCharacterUtility.DownloadAccessory(monsterData.ModelAccessory))) as UnityEngine.GameObject;

                    UnityEngine.Transform acs = head.transform.FindChild("acs");

                    if (acs != null)
                    {
                        model_accessory.transform.parent = acs;
                        model_accessory.transform.localPosition = UnityEngine.Vector3.zero;
                    }
                    else
                    {
                        UnityEngine.Object.DestroyObject(model_accessory);
                    }
                }

                // The head is parented to the neck bone at that bone's origin, so it moves with
                // the body's skeleton.
                UnityEngine.Transform neck = body.transform.FindChild("reference/root/spine/head");
                head.transform.parent = neck;
                head.transform.localPosition = UnityEngine.Vector3.zero;
                // The name must equal the record key, because later steps look models up by body
                // name.
                body.name = bean.Name;
                body.transform.position = (UnityEngine.Vector3)bean.Position;
                body.transform.eulerAngles = (UnityEngine.Vector3)bean.Rotation;
                body.tag = TagManager.GetInstance().GetTagName(Tag.Enemy);

                // The head sits under the body, so its local scale is divided by BodyScale to
                // cancel the body's scale and leave HeadScale; BodyScale 0.5 with HeadScale 1
                // gives 2.
                var fixedHeadScale = (1f / monsterData.BodyScale) * monsterData.HeadScale;
                body.transform.localScale = new UnityEngine.Vector3(monsterData.BodyScale, monsterData.BodyScale, monsterData.BodyScale);
                head.transform.localScale = new UnityEngine.Vector3(fixedHeadScale, fixedHeadScale, fixedHeadScale);

                //モーション用デバッグスケール仮実装
                UnityEngine.Vector3 sourceScale = body.transform.localScale;
                UnityEngine.Vector3 sourceHScale = head.transform.localScale;
                UnityEngine.Vector3 DebugScale = Toolbox.DebugManager.BattleCharacterScale;
                // Keeps the head scale just set, so HeadScale and the inverse BodyScale apply once.
                // With BodyScale 2 and HeadScale 1.5, the head stays at 0.75.
                fixedHeadScale = sourceHScale.x;

                // The debug scale is applied per axis to the body only; the head picks it up
                // through its parent.
                body.transform.localScale = new UnityEngine.Vector3(sourceScale.x * DebugScale.x, sourceScale.y * DebugScale.y, sourceScale.z * DebugScale.z);

                head.transform.localScale = new UnityEngine.Vector3(fixedHeadScale, fixedHeadScale, fixedHeadScale);

                // Monsters with a positive GravityRadius get a gravity area object attached at the
                // body's origin.
                if (monsterData.GravityRadius > 0)
                {
                    UnityEngine.GameObject gravityArea = Toolbox.ObjectManager.CreateObject("e0410") as UnityEngine.GameObject;
                    gravityArea.transform.parent = body.transform;
                    gravityArea.transform.localPosition = UnityEngine.Vector3.zero;
                    gravityArea.transform.localRotation = UnityEngine.Quaternion.identity;
                }

                body.transform.parent = Container.ScreenBattle.transform;

                monsterData.ForceRevived = true;

                EnemyModelBean enemyDataBean = new EnemyModelBean(monsterData, body, head);
                reviveEnemyModelDictionary.Add(revivedEnemyName, enemyDataBean);

                // Minnows get their recorded HP gauge slot cleared and bound to the new body.
                // Bosses and middle bosses get their label and the boss gauge, shown Yellow to Red
                // when the current color is Yellow, and current to next color otherwise.
                if (monsterData is MinnowData)
                {
                    if (ScreenBattle.Instance)
                    {
                        ScreenBattle.Instance.ClearEnemyHpGauge(bean.HpGaugeNo);
                    }

                    if (ScreenBattle.Instance)
                    {
                        ScreenBattle.Instance.SetEnemyHpGauge(body, bean.HpGaugeNo, (ScreenBattle.Attribute)monsterData.Attribute);
                    }
                }
                else if (monsterData is BossData)
                {
                    if (ScreenBattle.Instance)
                    {
                        ScreenBattle.Instance.bossName = ScreenBattle.BossName.Bantyou;
                    }

                    ScreenBattle.GaugeColor nowGaugeColor = StageManager.GetInstance().GetCurrentBossHpGaugeColor();

                    if (nowGaugeColor == ScreenBattle.GaugeColor.Yellow)
                    {
                        if (ScreenBattle.Instance)
                        {
                            ScreenBattle.Instance.ShowBossHpGauge(ScreenBattle.GaugeColor.Yellow, ScreenBattle.GaugeColor.Red);
                        }
                    }
                    else
                    {
                        if (ScreenBattle.Instance)
                        {
                            ScreenBattle.Instance.ShowBossHpGauge(StageManager.GetInstance().GetCurrentBossHpGaugeColor(), StageManager.GetInstance().GetNextBossHpGaugeColor());
                        }
                    }
                }
                else if (monsterData is MiddleBossData)
                {
                    if (ScreenBattle.Instance)
                    {
                        ScreenBattle.Instance.bossName = ScreenBattle.BossName.Kyouteki;
                    }

                    ScreenBattle.GaugeColor nowGaugeColor = StageManager.GetInstance().GetCurrentBossHpGaugeColor();

                    if (nowGaugeColor == ScreenBattle.GaugeColor.Yellow)
                    {
                        if (ScreenBattle.Instance)
                        {
                            ScreenBattle.Instance.ShowBossHpGauge(ScreenBattle.GaugeColor.Yellow, ScreenBattle.GaugeColor.Red);
                        }
                    }
                    else
                    {
                        if (ScreenBattle.Instance)
                        {
                            ScreenBattle.Instance.ShowBossHpGauge(StageManager.GetInstance().GetCurrentBossHpGaugeColor(), StageManager.GetInstance().GetNextBossHpGaugeColor());
                        }
                    }
                }

                // Animation, controller and material color are set up before the model is
                // registered with MonsterModelManager.
                Container.EnemyMaker.AddAnimation(reviveEnemyModelDictionary);
                Container.EnemyMaker.AddMultiMonsterController(reviveEnemyModelDictionary);
                Container.EnemyMaker.AddChangeMaterialColor(reviveEnemyModelDictionary);

                MonsterModelManager.GetInstance().AddEnemyModel(revivedEnemyName, enemyDataBean);

                if (monsterData.BodyType == EnemyParam.DesignBody_ZakoKemono)//ラッコ ラッコ以外では使われないので強制炎柱
                {
                    head.SetActive(false);
                }

                // Revived enemies join the alive list, so the host's HP and attack-turn progress
                // are applied to them below.
                aliveEnemyList.Add(revivedEnemyName);
            }
        }

        if (revivedEnemyList.Count > 0)
        {
            // Re-read so the alive pass can look up the models added during revival.
            monsterModelDictionary = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
        }

        foreach (string enemyName in aliveEnemyList)
        {
            EnemyModelBean bean = monsterModelDictionary[enemyName];
            MonsterData monsterData = bean.MonsterData;
            // Host data is looked up by body name, the key the sender used in
            // MakeMultiPlayMonsterSyncData; a missing entry throws.
            MultiplayCharacterData data = hostDict.BattleCharacters[bean.Body.name];

            // HP is copied only when it differs, and only then is the matching gauge reset: bosses
            // and middle bosses use the boss gauge, minnows their own gauge by body name.
            if (monsterData.CurrentHp != data.HP)
            {
                monsterData.CurrentHp = data.HP;
                if (monsterData is BossData || monsterData is MiddleBossData)
                {
                    EnemyHpGaugeManager.GetInstance().ResetBossHpGauge(monsterData.MaxHp, monsterData.CurrentHp);
                }
                else if(monsterData is MinnowData)
                {
                    EnemyHpGaugeManager.GetInstance().ResetHpGauge(bean.Body.name, monsterData.MaxHp, monsterData.CurrentHp);
                }
            }

            // Attack-turn progress is copied for every non-shield, which matches the placeholder
            // values shields are sent with.
            if (!(monsterData is ShieldData))
            {
                monsterData.EnemyAttackTurn.SpendTurnList = data.SpendTurnList;
                monsterData.EnemyAttackTurn.Index = data.AttackTurnIndex;
            }
        }

        // The enemy turn order is rebuilt from the alive list alone, so killed enemies drop out
        // and revived ones join.
        MultiTurnManager.GetInstance().SyncEnemyTurnInfo(aliveEnemyList);
    }

    /// <summary>
    /// Applies a host snapshot locally. Each local player's body name must be in BattleCharacters,
    /// because the lookup throws otherwise. Enemies are synced before monster positions are set, so
    /// revived enemies get placed and removed ones are skipped. Passing syncShield as false leaves
    /// the shield center untouched.
    /// </summary>
    public void ApplyMultiPlayCharacterSyncData(MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> dict, bool syncShield = true)
    {
        // キャラ位置
        List<CharacterModelBean> characterBeanList = UserModelManager.GetInstance().GetPlayerModelList();
        foreach (CharacterModelBean bean in characterBeanList)
        {
            MultiplayCharacterData data = dict.BattleCharacters[bean.Body.name];
            // Position and special turn come from the host; the shared HP is handled next.
            bean.Body.transform.position = (UnityEngine.Vector3)new UnityEngine.Vector3d(data.X, data.Y, data.Z);
            bean.CharacterData.SpecialTurn = data.SpecialTurn;
        }

        // HP moves to the host value by the difference: local 80 with host 100 sends PlusHp 20,
        // and local 100 with host 70 sends MinusHp 30 and then DecisionHp. Equal values send
        // nothing.
        if (HpManager.GetInstance().GetCurrentHp() < dict.Hp)
        {
            HpManager.GetInstance().SendMessage("PlusHp", dict.Hp - HpManager.GetInstance().GetCurrentHp());
        }else if (HpManager.GetInstance().GetCurrentHp() > dict.Hp)
        {
            HpManager.GetInstance().SendMessage("MinusHp", HpManager.GetInstance().GetCurrentHp() - dict.Hp);
            HpManager.GetInstance().SendMessage("DecisionHp");
        }

        SyncEnemy(dict);

        // モンスター
        bool shieldExist = false;
        Dictionary<string, EnemyModelBean> enemyBeanDictionary = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
        foreach (KeyValuePair<string, EnemyModelBean> pair in enemyBeanDictionary)
        {
            EnemyModelBean bean = pair.Value;

            if (!dict.BattleCharacters.ContainsKey(bean.Body.name))
            {
                //シールドの破壊復活がここにヒットする。
                continue;
            }

            MultiplayCharacterData data = dict.BattleCharacters[bean.Body.name];
            bean.Body.transform.position = (UnityEngine.Vector3)new UnityEngine.Vector3d(data.X, data.Y, data.Z);

            if (bean.MonsterData is ShieldData)
            {
                shieldExist = true;
            }
        }

        // When a synced shield exists, the shield center moves to the first boss on a boss stage,
        // or to the first middle boss on a middle-boss stage; on any other stage it is set to
        // zero.
        if (shieldExist && syncShield)
        {
            UnityEngine.Vector3d position = UnityEngine.Vector3d.zero;

            if (StageManager.GetInstance().IsBossStage())
            {
                //boss
                List<EnemyModelBean> allBossBeanList = MonsterModelManager.GetInstance().GetBossEnemyBeanList();
                // Takes the first entry, so an empty boss list throws here.
                position = new UnityEngine.Vector3d(allBossBeanList[0].Body.transform.position);

            }else if (StageManager.GetInstance().IsMiddleBossStage())
            {
                //middle boss
                List<EnemyModelBean> allMiddleBossBeanList = MonsterModelManager.GetInstance().GetMiddleBossEnemyBeanList();
                position = new UnityEngine.Vector3d(allMiddleBossBeanList[0].Body.transform.position);

            }

            ShieldManager.GetInstance().SetPosition(position);

           
        }

        // Item
        ItemManager.GetInstance().SetHostItemOnStage(dict);

        // The host's turn owner is copied into the shared sync data, which GetCurrentPlayerIndex
        // reads, and then the received flag is cleared.
        Toolbox.BlueToothStateManager.MultiplayBattleSyncData.Player = dict.Player;

        Toolbox.BlueToothStateManager.ClearBattleSyncReceived();
    }

    /// <summary>
    /// Collects PlayerNumber from each matched player in list order; index i here lines up with
    /// index i of the player model list in SetPlayerNumber.
    /// </summary>
    public void InitPlayerNumberList()
    {
        playerNumberList = new List<int>();
        List<MatchingData<Character>> players = Mirabex.Data.Multiplay.MultiPlayers;
        for (int i = 0; i < players.Count; i++)
        {
            MatchingData<Character> bean = players[i];
            playerNumberList.Add(bean.PlayerNumber);
        }
    }

    /// <summary>
    /// Shows each matched player's user name on card icon slot i + 1, so slots are 1-based.
    /// </summary>
    public void SetPlayerName()
    {
        List<MatchingData<Character>> players = Mirabex.Data.Multiplay.MultiPlayers;
        for (int i = 0; i < players.Count; i++)
        {
            MatchingData<Character> bean = players[i];
            if (ScreenBattle.Instance)
            {
                ScreenBattle.Instance.SetCardIconPlayerName(bean.UserName, i + 1);
            }
        }
    }

    /// <summary>
    /// Shows or hides each player's number over the character at the same index, using 1-based
    /// slots. The player model list must hold at least as many entries as MultiPlayers had when the
    /// number list was built.
    /// </summary>
    public void SetPlayerNumber(bool isShow)
    {
        if (playerNumberList == null)
        {
            InitPlayerNumberList();
        }

        List<CharacterModelBean> characterBeanList = UserModelManager.GetInstance().GetPlayerModelList();

        for (int i = 0; i < playerNumberList.Count; i++)
        {
            if (isShow)
            {
                if (ScreenBattle.Instance)
                {
                    ScreenBattle.Instance.SetPlayerNumberOnCharacter(characterBeanList[i].Body, playerNumberList[i], i + 1);
                }
            }else
            {
                if (ScreenBattle.Instance)
                {
                    ScreenBattle.Instance.HidePlayerNumberOnCharacter(characterBeanList[i].Body, i + 1);
                }
            }
        }
    }

    /// <summary>
    /// Counts distinct user IDs among the matched players; four entries from two user IDs give 2.
    /// </summary>
    public int GetUniquePlayerNum()
    {
        List<MatchingData<Character>> playerList = Mirabex.Data.Multiplay.MultiPlayers;

        Dictionary<string, int> dic = new Dictionary<string, int>();

        foreach (var d in playerList)
        {
            if (dic.ContainsKey(d.UserId) == false)
            {
                dic.Add(d.UserId, 1);
            }
        }

        return dic.Count;
    }

    /// <summary>
    /// Shows the local cut-in when the current character belongs to this user; otherwise counts how
    /// many turns away this user's next character is and shows that.
    /// </summary>
    public void ShowAttackTurnCutin()
    {
        string userId = UserStatus.UserId;
        if (Mirabex.Data.Multiplay.MultiPlayers[MultiTurnManager.GetInstance().GetCurrentCharacterIndex()].UserId.Equals(userId))
        {
            if (ScreenBattle.Instance)
            {
                ScreenBattle.Instance.ShowPlayerAttackTurnCutIn();
            }
        }
        else
        {
            List<MatchingData<Character>> characterList = Mirabex.Data.Multiplay.MultiPlayers;
            int index = MultiTurnManager.GetInstance().GetCurrentCharacterIndex();
            int count = 0;
            // Walks forward from the current index and wraps after 3, so MultiPlayers needs four
            // entries. With current 2 and this user owning only index 0, indexes 2 and 3 do not
            // match and 0 does, so count is 2. With no match, count ends at 4.
            for (int i = 0; i < 4; i++)
            {
                if (index > 3)
                {
                    index = 0;
                }

                if (characterList[index].UserId.Equals(UserStatus.UserId))
                {
                    break;
                }

                count++;
                index++;
            }

            if (ScreenBattle.Instance)
            {
                ScreenBattle.Instance.ShowMultiPlayerAttackTurnCutIn(count);
            }
        }
    }
}
