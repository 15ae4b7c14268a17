using UnityEngine;
using JsonFx.Json;

/// <summary>
/// Battle-time enemy record. Unlike EnemyParam, it has no DesignSp field.
/// </summary>
public class Enemy
{
	public Enemy()
	{
	}

	//--------------------------------------------------
	public int EnemyId{ get; set; } //ID
	public string EnemyName{ get; set; } //名前
	public string EnemyNameFurigana{ get; set; } //名前よみがな
	public int HitPoint{ get; set; } //生命力
	public int MaxHitPoint{ get; set; } //生命力最大
	public int AttackPoint{ get; set; } //攻撃力
	public int DefensePoint{ get; set; } //防御力
	public int Attribute{ get; set; } //属性
	public int Fashion{ get; set; } //ファッション
	public BaseItem DropItem{ get; set; } //撃破報酬
	// 外見
	public int DesignHead{ get; set; }		//頭
	public int DesignHeadColor{ get; set; }		//頭
	public int DesignSkinColor{ get; set; }	//素体
	public int DesignAccessory{ get; set; }	//頭のアクセ
	public int DesignClothes{ get; set; }	//服
	public int DesignClothesColor{ get; set; }	//服
	public int DesignBody{ get; set; }		//スタイル
}
