using UnityEngine;

public class FriendshipComboParam {

	public int Id
	{
		get; set;
	}

	public int FriendshipComboId
	{
		get; set;
	}

	public string Name
	{
		get; set;
	}

	public int Type
	{
		get; set;
	}

	/// <summary>
	/// IconSprite名（Atlasからの読み込み時をキーとして使う
	/// </summary>
	/// <value>The name of the icon sprite.</value>
	public string IconSpriteName
	{
		get{
			// Built from Field1 alone, so two params with the same Field1 share one icon; e.g.
			// Field1 = 3 gives "icon3".
			return "icon" + this.Field1;
		}
	}

	/// <summary>
	/// フレンド値による発動キャラステージ
	/// </summary>
	public int Stage
	{
		get; set;
	}

	/// <summary>
	/// フレンドコンボ発動確立
	/// </summary>
	public int Power
	{
		get; set;
	}

	/// <summary>
	/// 整数値
	/// </summary>
	public int Scale
	{
		get; set;
	}

	/// <summary>
	/// 時間ブースト効果秒数
	/// </summary>
	public int TimeValue
	{
		get; set;
	}

	/// <summary>
	/// 人数ブーストの場合の条件人数
	/// </summary>
	public int Count
	{
		get; set;
	}

	/// <summary>
	/// 条件パラメータに依存するパラメータ
	/// 1:	条件人数(種類は1固定} 2:効果＋% 3:秒数 
	/// </summary>
	public int Field1
	{
		get; set;
	}


	/// <summary>
	///2:条件人数(種類は1固定 3:効果％ 4:効果％  
	/// </summary>
	public int Field2
	{
		get; set;
	}

	public string Message
	{
		get; set;
	}
	
	public FriendlyFireSkillData FriendlyFireSkillData;
	
	/// <summary>
	/// Leaves FriendlyFireSkillData null until a caller assigns it.
	/// </summary>
	public FriendshipComboParam()
	{
	
	}

}
