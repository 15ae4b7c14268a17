/*
 * Defines plain data containers exchanged during multiplayer battles: per-character status,
 * dropped items, per-player sync snapshots, touch and bounce input, and small messages for stop,
 * death, beam, tanka and continue. Vector3d values are split into separate double X/Y/Z
 * properties. Each class keeps a public parameterless constructor next to any convenience
 * constructor. No constructor or setter validates its input, and arrays and strings are stored as
 * given.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// マルチプレイバトルキャラクター情報.
/// </summary>
public class MultiplayCharacterData
{
        //Status(make json)
        public MultiplayCharacterData()
        {
        }

        //Status(de json)
        public MultiplayCharacterData(Vector3d pos, int hp, int specialTurn)
        {
			// This is the status constructor. It leaves SpendTurnList null and AttackTurnIndex at
			// 0.
			this.X = pos.x;
			this.Y = pos.y;
			this.Z = pos.z;
        	this.HP = hp;
        	this.SpecialTurn = specialTurn;
        }
	
        //Tap(make json)
        public MultiplayCharacterData(Vector3d pos, int hp, int[] spendTurnList, int attackTurnIndex)
        {
			// This is the tap constructor. It stores the spendTurnList reference as is and leaves
			// SpecialTurn at 0.
			this.X = pos.x;
			this.Y = pos.y;
			this.Z = pos.z;
        	this.HP = hp;
        	this.SpendTurnList = spendTurnList;
        	this.AttackTurnIndex = attackTurnIndex;
        }
        
        /// <summary>
        /// 現在位置(X).
        /// </summary>
        public double X {
            // Kept as double to match Vector3d's components. Y and Z below work the same way.
            get;
            set;
        }
		
		/// <summary>
        /// 現在位置(Y).
        /// </summary>
        public double Y {
            get;
            set;
        }
		
		/// <summary>
        /// 現在位置(Z).
        /// </summary>
        public double Z {
            get;
            set;
        }

        /// <summary>
        /// 現在HP.
        /// </summary>
        public int HP {
            get;
            set;
        }
        
        /// <summary>
        /// 超必ターン.
        /// </summary>
        public int SpecialTurn {
            get;
            set;
        }
        
        /// <summary>
        /// 現在消費中のターン.
        /// </summary>
        public int[] SpendTurnList {
            // The array is shared with the caller that supplied it, so changing its elements later
            // also changes this object's data.
            get;
            set;
        }
        
        /// <summary>
        /// 現在攻撃中のインデックス.
        /// </summary>
        public int AttackTurnIndex {
            get;
            set;
        } 
}

/// <summary>
/// マルチプレイバトルアイテム情報.
/// </summary>
public class MultiplayItemData
{
		/// <summary>
		/// Leaves Name null and every number at 0, so properties can be filled one by one.
		/// </summary>
		public MultiplayItemData()
		{
		}

		public MultiplayItemData(string name, Vector3d pos, int type, int rank, bool isNoew)
		{
			this.Name = name;
			this.X = pos.x;
			this.Y = pos.y;
			this.Z = pos.z;
			this.Type = type;
			this.Rank = rank;
			// The isNoew argument is what sets IsNew.
			this.IsNew = isNoew;
		}
		
	    /// <summary>
		/// アイテム名.
		/// </summary>
		public string Name {
		    get;
		    set;
		}
		
	    /// <summary>
		/// 現在位置(X).
		/// </summary>
		public double X {
		    get;
		    set;
		}
		
		/// <summary>
	    /// 現在位置(Y).
	    /// </summary>
	    public double Y {
		    get;
		    set;
		}
		
		/// <summary>
	    /// 現在位置(Z).
	    /// </summary>
	    public double Z {
		    get;
		    set;
		}
		
		/// <summary>
	    /// 種類.
	    /// </summary>
	    public int Type {
		    get;
		    set;
		}
		
		/// <summary>
	    /// ランク.
	    /// </summary>
	    public int Rank {
		    get;
		    set;
		}

	    /// <summary>
	    /// 新規フラグ.
	    /// </summary>
	    public bool IsNew {
		get;
		set;
	    }
}

/// <summary>
/// マルチプレイバトル同期データ.
/// </summary>
public class MultiplayBattleSyncData<TypeCharacter, TypeItem>
{
	/// <summary>
	/// バトルキャラ情報.
	/// </summary>
	public Dictionary<string, TypeCharacter> BattleCharacters;
		
	/// <summary>
	/// バトルアイテム情報.
	/// </summary>
	public Dictionary<string, TypeItem> BattleItem;
		
	/// <summary>
	/// プレイヤー番号.
	/// </summary>
	public int Player;

	/// <summary>
	/// プレイヤーHP.
	/// </summary>
	public int Hp;
	
	/// <summary>
	/// シード値.
	/// </summary>
	public int Seed;		
	
	/// <summary>
	/// Starts with empty character and item dictionaries keyed by string, and sets player, HP and
	/// seed to 0.
	/// </summary>
	public MultiplayBattleSyncData ()
	{
		this.BattleCharacters = new Dictionary<string, TypeCharacter> ();
		this.BattleItem = new Dictionary<string, TypeItem> ();
		
		this.Player = 0;
		this.Hp = 0;
		this.Seed = 0;
	}
}

/// <summary>
/// マルチプレイバトル決定情報保持クラス.
/// </summary>
public class MultiplayBattleTurnWaitData
{
        /// <summary>
        /// IsSync is false until it is set.
        /// </summary>
        public MultiplayBattleTurnWaitData()
        {
        }
		
        /// <summary>
        /// 同期完了フラグ.
        /// </summary>
        public bool IsSync {
            get;
            set;
        }
}

/// <summary>
/// マルチプレイヤータイプ情報保持クラス.
/// </summary>
public class MultiplayBattlePlayerTouchData
{
        public MultiplayBattlePlayerTouchData()
        {
        }

        /// <summary>
        /// Sets type, status and the three Euler angle components. The intersection, reflection,
        /// bounce and enemy fields stay at their defaults until SetBounceData is called.
        /// </summary>
        public MultiplayBattlePlayerTouchData(int type, int status, Vector3d eulerAngles)
        {
        	this.Type = type;
        	this.Status = status;
			this.EulerAnglesX = eulerAngles.x;
			this.EulerAnglesY = eulerAngles.y;
			this.EulerAnglesZ = eulerAngles.z;
        }

        /// <summary>
        /// タイプ.
        /// </summary>
        public int Type {
            get;
            set;
        }
        
        /// <summary>
        /// ステータス.
        /// </summary>
        public int Status {
            get;
            set;
        }
        
        /// <summary>
        /// 向き.
        /// </summary>
        public double EulerAnglesX {
            get;
            set;
        }

        /// <summary>
        /// 向き.
        /// </summary>
        public double EulerAnglesY {
            get;
            set;
        }

        /// <summary>
        /// 向き.
        /// </summary>
        public double EulerAnglesZ {
            get;
            set;
        }

        /// <summary>
        /// 交点of交点.
        /// </summary>
        public double InterX {
            // Filled by SetBounceData from the x component of its inter argument.
            get;
            set;
        }

        /// <summary>
        /// 交点of交点.
        /// </summary>
        public double InterY {
            get;
            set;
        }

        /// <summary>
        /// 交点of交点.
        /// </summary>
        public double InterZ {
            get;
            set;
        }

        /// <summary>
        /// 反射の先.
        /// </summary>
        public double RefX {
            // Filled by SetBounceData from the x component of its refl argument.
            get;
            set;
        }

        /// <summary>
        /// 反射の先.
        /// </summary>
        public double RefY {
            get;
            set;
        }

        /// <summary>
        /// 反射の先.
        /// </summary>
        public double RefZ {
            get;
            set;
        }

        /// <summary>
        /// 跳ね返る対象.
        /// </summary>
        public int BounceTarget {
            get;
            set;
        }

        /// <summary>
        /// 進む向き.
        /// </summary>
        public int InterDirection {
            get;
            set;
        }

        /// <summary>
        /// 対象名称.
        /// </summary>
        public string EnemyName {
            get;
            set;
        }

        /// <summary>
        /// 対象のX軸.
        /// </summary>
        public double EnemyX {
            get;
            set;
        }

        /// <summary>
        /// 対象のY軸.
        /// </summary>
        public double EnemyY {
            get;
            set;
        }

        /// <summary>
        /// 対象のZ軸.
        /// </summary>
        public double EnemyZ {
            get;
            set;
        }

        /// <summary>
        /// エネミーかどうか.
        /// </summary>
        public bool IsEnemy {
            get;
            set;
        }

        /// <summary>
        /// 跳ね返りデータを設定.
        /// </summary>
        /// <param name="enemyName"></param>
        /// <param name="enemyPosition"></param>
        public void SetBounceData(Vector3d inter, Vector3d refl, int bounce, int direction, string enemyName, Vector3d enemyPosition)
        {
			// This overload records the hit point, reflection point, bounce target and direction
			// together with the enemy's name and position, and sets IsEnemy to true.
			this.InterX = inter.x;
			this.InterY = inter.y;
			this.InterZ = inter.z;

			this.RefX = refl.x;
			this.RefY = refl.y;
			this.RefZ = refl.z;

            this.BounceTarget = bounce;

            this.InterDirection = direction;

            this.EnemyName = enemyName;
            this.EnemyX = enemyPosition.x;
            this.EnemyY = enemyPosition.y;
            this.EnemyZ = enemyPosition.z;

            this.IsEnemy = true;
        }

        /// <summary>
        /// This overload is for a bounce with no enemy. It sets IsEnemy to false but leaves
        /// EnemyName and EnemyX/Y/Z as they were, so readers must check IsEnemy before using them.
        /// </summary>
        public void SetBounceData(Vector3d inter, Vector3d refl, int bounce, int direction)
        {
			this.InterX = inter.x;
			this.InterY = inter.y;
			this.InterZ = inter.z;

			this.RefX = refl.x;
			this.RefY = refl.y;
			this.RefZ = refl.z;

            this.BounceTarget = bounce;

            this.InterDirection = direction;

            this.IsEnemy = false;
        }
}

/// <summary>
/// マルチプレイヤーの死亡フラグ.
/// </summary>
public class MultiplayDeadFlagData
{
        public MultiplayDeadFlagData()
        {
        }

        /// <summary>
        /// Null when the object is built with the parameterless constructor.
        /// </summary>
        public string DeadCharacter {
            get;
            set;
        }    
}

/// <summary>
/// マルチプレイヤー停止情報.
/// </summary>
public class MultiplayBattleStopData
{
        public MultiplayBattleStopData()
        {
        }

        /// <summary>
        /// プレイヤー番号.
        /// </summary>
        public int Player {
            // Defaults to 0 until it is set.
            get;
            set;
        }
}

/// <summary>
/// マルチプレイヤー面地ビームタイプ情報保持クラス.
/// </summary>
public class MultiplayMenchiBeamData
{
        public MultiplayMenchiBeamData()
        {
        }

        //Quest(make json)
        public MultiplayMenchiBeamData(int status, string tap, int tanka)
        {
        	// The quest constructor stores tap as TapCharaName and tanka as Tanka.
        	this.Status = status;
        	this.TapCharaName = tap;
        	this.Tanka = tanka;
        }


        /// <summary>
        /// ステータス.
        /// </summary>
        public int Status {
            get;
            set;
        }

        /// <summary>
        /// タップ担当キャラ.
        /// </summary>
        public string TapCharaName {
            get;
            set;
        }
        
        /// <summary>
        /// ビーム使用権.
        /// </summary>
        public int Tanka{
        	get;
        	set;
        }
}

/// <summary>
/// マルチプレイヤー短歌使用情報保持クラス.
/// </summary>
public class MultiplayTankaData
{
        public MultiplayTankaData()
        {
        }

        //Status(make json)
        public MultiplayTankaData(int status)
        {
        	// Stores the status as given, without checking its range.
        	this.Status = status;
        }

        /// <summary>
        /// ステータス.
        /// </summary>
        public int Status {
            get;
            set;
        }
}

/// <summary>
/// マルチプレイヤーコンティニュー情報保持クラス.
/// </summary>
public class MultiplayContinueData
{
        public MultiplayContinueData()
        {
        }

		//Status(make json)
        public MultiplayContinueData(int status)
        {
        	this.Status = status;
        }

        /// <summary>
        /// ステータス.
        /// </summary>
        public int Status {
            get;
            set;
        }
}


/// <summary>
/// マルチプレイ情報保持クラス.
/// </summary>
public class MultiplayStatusBase
{        
        /// <summary>
        /// Has no members besides its parameterless constructor.
        /// </summary>
        public MultiplayStatusBase()
        {
        }        
}
