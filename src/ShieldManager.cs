/*
 * Builds, places and tears down the shield objects around a boss, keyed by shield number 0, 1, 2
 * and so on. MakeShield creates inactive objects and registers each one with MonsterModelManager.
 * SetPosition or ShowShield then puts them at the boss's corners and records their ground
 * positions in shieldBeanList. ChangeModel swaps one shield for a second model and keeps its HP.
 * Remove and Clear take shields out of whichever turn manager matches the current play mode. Two
 * dictionaries share the shield number as key and must be kept in step.
 */
using UnityEngine;
using System.Collections.Generic;
using static Toolbox;

public class ShieldManager : MonoBehaviour {
    /// <summary>
    /// Shield number to scene object; the number is also the last character of the object's name.
    /// </summary>
    private Dictionary<int, GameObject> shieldGoDict = new Dictionary<int, GameObject>();
    /// <summary>
    /// Shield number to HP record, with the same keys as shieldGoDict.
    /// </summary>
    private Dictionary<int, ShieldInfoBean> shieldInfoDict = new Dictionary<int, ShieldInfoBean>();
    private List<EnemyBean> shieldBeanList = new List<EnemyBean>();

    // 各盾を配置出来る座標
    private readonly float tate = 1.2f;
    /// <summary>
    /// Corner spacing along each axis; SetPosition uses half of each, 0.6, as the offset from the
    /// boss.
    /// </summary>
    private readonly float yoko = 1.2f;

    public ShieldManager() {
    }

    private static ShieldManager instance = null;

	/// <summary>
	/// Only the first component to wake becomes the shared instance; any later one destroys itself,
	/// so GetInstance returns null until an Awake has run.
	/// </summary>
	void Awake() {
        if (instance == null) {
            instance = this;
        } else {
            Destroy(this);
        }
	}

	public static ShieldManager GetInstance() {
        return instance;
	}

    public void AddShieldObject(int no, GameObject go) {
        shieldGoDict.Add(no, go);
    }

    public void AddShieldInfo(int no, int max) {
        shieldInfoDict.Add(no, new ShieldInfoBean(no, max));
    }

    public Dictionary<int, ShieldInfoBean> GetShieldInfoDictionary() {
        return shieldInfoDict;
    }

    /// <summary>
    /// 盾の生成
    /// 現在は0固定で座標を設定している
    /// </summary>
    public void MakeShield(int max, int num) {
        // Numbers always start at 0, so Dictionary.Add throws if shields from an earlier call are
        // still registered; Clear must run before a second call.
        for (int i = 0; i < num; i++) {
            Shield shield = new Shield();
            shield.SetParameter(max);
            var item16 = Toolbox.ObjectManager.CreateObject("Item16_01") as GameObject;
            item16.name = "Shield" + i.ToString();
            item16.transform.parent = Container.ScreenBattle.transform;
            // Placed at height 10 and left inactive; SetPosition moves and activates it.
            item16.transform.position = new Vector3(0.0f, 10.0f, 0.0f);
            var shieldController = item16.AddComponent<ShieldController>();
            shieldController.SetParameter(shield);
            item16.SetActive(false);

            EnemyModelBean enemyModelBean = new EnemyModelBean(shield, item16, item16);
            // Registered under the object name, for example Shield0, which ChangeModel, Remove and
            // Clear later use to look it up again.
            MonsterModelManager.GetInstance().AddEnemyModel(item16.name, enemyModelBean);

            this.shieldGoDict.Add(i, item16);
            this.shieldInfoDict.Add(i, new ShieldInfoBean(i, max));
        }
    }

    public void ChangeModel(string name) {
        // The shield number is read from the last character of the name. For example, "Shield2"
        // gives 2, so only numbers 0 to 9 can be told apart.
        int no = int.Parse(name.Substring(name.Length - 1));
        Vector3 position = this.shieldGoDict[no].transform.position;
        Quaternion rotation = shieldGoDict[no].transform.rotation;
        ShieldController ctrl = shieldGoDict[no].GetComponent<ShieldController>();
        // The HP is read before the old object is destroyed; the new shield starts with this value
        // as both its maximum and its current HP.
        int hp = ctrl.GetCurrentHp();
        Destroy(this.shieldGoDict[no]);
        this.shieldGoDict.Remove(no);
        this.shieldInfoDict.Remove(no);
        if (Toolbox.PhotonConnector.IsMultiplay) {
            NetworkMultiTurnManager.GetInstance().RemoveEnemy(name);
        } else if (Toolbox.BlueToothConnector.IsMultiplay) {
            MultiTurnManager.GetInstance().RemoveEnemy(name);
        } else {
            TurnManager.GetInstance().RemoveEnemy(name);
        }
        // The old entries are removed from every registry first, so the Add calls below can reuse
        // the same key and name.
        MonsterModelManager.GetInstance().RemoveEnemyModelBean(name);

        Shield shield = new Shield();
        shield.SetParameter(hp);
        var item16 = Toolbox.ObjectManager.CreateObject("Item16_02") as GameObject;
        item16.name = "Shield" + no.ToString();
        item16.transform.parent = Container.ScreenBattle.transform;
        item16.transform.position = position;
        item16.transform.rotation = rotation;
        var shieldController = item16.AddComponent<ShieldController>();
        shieldController.SetParameter(shield);
        // Marks the controller as the swapped model and starts its shake effect straight after
        // creation.
        shieldController.SetChangeModelFlag(true);
        item16.SendMessage("StartShake");

        EnemyModelBean enemyModelBean = new EnemyModelBean(shield, item16, item16);
        MonsterModelManager.GetInstance().AddEnemyModel(item16.name, enemyModelBean);
        // Registers the new model and then refreshes every enemy position, so the registry also
        // sees the replaced shield.
        MonsterModelManager.GetInstance().UpdateAllEnemyPosition();

        this.shieldGoDict.Add(no, item16);
        this.shieldInfoDict.Add(no, new ShieldInfoBean(no, hp));
    }

    /// <summary>
    /// 盾の位置設定
    /// </summary>
    /// <param name="bossPosition">Boss position.</param>
    public void SetPosition(Vector3d bossPosition) {
        // The list is rebuilt on each call, so it only ever holds the shields present at this
        // moment.
        shieldBeanList = new List<EnemyBean>();
        foreach (KeyValuePair<int, GameObject> pair in this.shieldGoDict) {
            Vector3d position = Vector3d.zero;
            switch (pair.Key) {
                case 0:
                    // Each shield goes to one corner of a square centred on the boss. With the
                    // boss at x 2 and z 5, shield 0 is at (2.6, 10, 5.6) and shield 1 is at (1.4,
                    // 10, 4.4). Keys above 3 keep Vector3d.zero.
                    position = new Vector3d(bossPosition.x + yoko/2, 10.0f, bossPosition.z + tate/2);
                    break;
                case 1:
                    position = new Vector3d(bossPosition.x - yoko/2, 10.0f, bossPosition.z - tate/2);
                    break;
                case 2:
                    position = new Vector3d(bossPosition.x + yoko/2, 10.0f, bossPosition.z - tate/2);
                    break;
                case 3:
                    position = new Vector3d(bossPosition.x - yoko/2, 10.0f, bossPosition.z + tate/2);
                    break;
            }

            switch (pair.Key) {
                case 0:
                    // The rotations are 45 degrees apart from the axes and match each corner's
                    // diagonal, for example 45 for the +x,+z corner and -135 for the opposite
                    // corner.
                    pair.Value.transform.rotation = Quaternion.Euler(new Vector3(0f, 45f, 0f));
                    break;
                case 1:
                    pair.Value.transform.rotation = Quaternion.Euler(new Vector3(0f, -135f, 0f));
                    break;
                case 2:
                    pair.Value.transform.rotation = Quaternion.Euler(new Vector3(0f, 135f, 0f));
                    break;
                case 3:
                    pair.Value.transform.rotation = Quaternion.Euler(new Vector3(0f, -45f, 0f));
                    break;
            }

            pair.Value.transform.position = (Vector3)position;
            pair.Value.SetActive(true);
            // The recorded position drops the height to 0, so the beans carry only ground x and z.
            Vector3d vec = new Vector3d(pair.Value.transform.position.x, 0.0f, pair.Value.transform.position.z);
            EnemyBean bean = new EnemyBean(pair.Value.name, vec);
            shieldBeanList.Add(bean);
        }
    }

    /// <summary>
    /// Removes the shield's dictionary entries and its turn and model registrations only; the
    /// GameObject itself is not destroyed here.
    /// </summary>
    public void Remove(string name) {
        int no = int.Parse(name.Substring(name.Length - 1));
        this.shieldGoDict.Remove(no);
        this.shieldInfoDict.Remove(no);
        // Exactly one turn manager is told: Photon multiplay is checked first, then Bluetooth
        // multiplay, then single play.
        if (Toolbox.PhotonConnector.IsMultiplay) {
            NetworkMultiTurnManager.GetInstance().RemoveEnemy(name);
        } else if (Toolbox.BlueToothConnector.IsMultiplay) {
            MultiTurnManager.GetInstance().RemoveEnemy(name);
        } else {
            TurnManager.GetInstance().RemoveEnemy(name);
        }
        MonsterModelManager.GetInstance().RemoveEnemyModelBean(name);
    }

    public List<EnemyBean> GetShieldBeanList() {
        return this.shieldBeanList;
    }

    /// <summary>
    /// 盾全て表示
    /// </summary>
    /// <param name="bossPosition">Boss position.</param>
    public void ShowShield(Vector3d bossPosition) {
        // Positions and activates the shields first, so each object exists and is active when it
        // receives the show message.
        SetPosition(bossPosition);

        foreach (KeyValuePair<int, GameObject> pair in this.shieldGoDict) {
            pair.Value.SendMessage("StartShowIn");
        }
    }

    public void HideShield() {
        foreach (KeyValuePair<int, GameObject> pair in this.shieldGoDict) {
            pair.Value.SendMessage("StartShowOut");
        }
    }

    public void Clear() {
        // In either multiplay mode, each shield's name, position and angles are also handed to the
        // play manager as a broken shield before its object is destroyed.
        foreach (KeyValuePair<int, GameObject> pair in this.shieldGoDict) {
            if (Toolbox.PhotonConnector.IsMultiplay) {
                NetworkMultiTurnManager.GetInstance().RemoveEnemy(pair.Value.name);
                NetworkMultiPlayManager.GetInstance().AddBrokenShield("Shield" + pair.Key.ToString(), pair.Value.transform.position, pair.Value.transform.eulerAngles);
            } else if (Toolbox.BlueToothConnector.IsMultiplay) {
                MultiTurnManager.GetInstance().RemoveEnemy(pair.Value.name);
                MultiPlayManager.GetInstance().AddBrokenShield("Shield" + pair.Key.ToString(), pair.Value.transform.position, pair.Value.transform.eulerAngles);
            } else {
                TurnManager.GetInstance().RemoveEnemy(pair.Value.name);
            }
            MonsterModelManager.GetInstance().RemoveEnemyModelBean(pair.Value.name);
            Destroy(pair.Value);
        }
        // New dictionaries replace the iterated ones after the loop; removing entries during the
        // foreach would break the enumeration.
        shieldGoDict = new Dictionary<int, GameObject>();
        shieldInfoDict = new Dictionary<int, ShieldInfoBean>();
    }

    public void MakeShield(BasicBossData bossData) {
        // Nothing happens when ShieldNum is 0 or less. Otherwise the shields are centred on the
        // first boss model, so at least one boss bean must already be registered.
        if (bossData.ShieldNum > 0) {
            MakeShield(bossData.ShieldHp, bossData.ShieldNum);
            ShowShield(new Vector3d(MonsterModelManager.GetInstance().GetBossEnemyBeanList()[0].Body.transform.position));
        }
    }

    public void MakeShield(BasicMiddleBossData bossData) {
        if (bossData.ShieldNum > 0) {
            MakeShield(bossData.ShieldHp, bossData.ShieldNum);
            ShowShield(new Vector3d(MonsterModelManager.GetInstance().GetMiddleBossEnemyBeanList()[0].Body.transform.position));
        }
    }

    public class ShieldInfoBean {
        private int id;
        private int maxHp;
        private int currentHp;

        /// <summary>
        /// A new record starts at full HP.
        /// </summary>
        public ShieldInfoBean(int id, int max) {
            this.id = id;
            this.maxHp = max;
            this.currentHp = max;
        }

        public int Id {
            get {
                return this.id;
            }
            set {
                this.id = value;
            }
        }

        public int MaxHp {
            get {
                return this.maxHp;
            }
            set {
                this.maxHp = value;
            }
        }

        public int CurrentHp {
            get {
                return this.currentHp;
            }
            set {
                this.currentHp = value;
            }
        }
    }
}
