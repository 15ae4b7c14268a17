/// <summary>
/// シールドパラメータクラス
/// </summary>
public class Shield : BasicShieldData
{
	#region Constructor and Destructor

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public Shield()
	{
	}
	#endregion
	#region Override Functions

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void initParam()
	{
		//DesignCsvUtilityによって上書きされる
	}
    
	/// <summary>
	/// アニメーション名をセット
	/// </summary>
	protected override void setAnim()
	{
	}
	
	/// <summary>
	/// パラメータを設定
	/// </summary>
	/// <param name="maxHp">maxHp</param>
	public void SetParameter(int maxHp)
	{
		// IDのセットをおこなう
		id = -1;

		// 名前をセットする
		name = "shield";

		// 攻撃力をセットする
		atatck = 0;

		// 体力をセットする
		this.maxHp = maxHp;

		// 現在の体力をセットする
		currentHp = this.maxHp;

		// ターン順をセットする
		turn = int.MaxValue;

		// 体のモデルIDをセットする
		bodyId = 0;

		// 顔のモデルIDをセットする
		headId = 0;

		//体色
		bodyColorTexture = "";
		
		//顔色
		headColorTexture = "";

		// ボイスタイプのセットをおこなう
		voiceType = 0;

		// 体の種類のセットをおこなう
		bodyType = 0;

		// 体SPパーツのモデルIDをセットをする
		modelSp = 0;

		// アタッチメントパーツのモデルＩＤをセットをする
		modelAccessory = 0;

		// 体の大きさのセット
		bodyScale = 1.15f;

		// 頭の大きさのセット
		headScale = 1.15f;

		// 速さをセットする
		speed = 15d;

		// 進化する対象かをセット
		advanceType = AdvanceType.Reflect;

		// 重力影響範囲をセットする
		gravityRadius = 0;

		// 属性をセットする
		attribute = 0;

		//属性[ID]をセットする
		attributeId = AttributeId.none;
	}
	#endregion
}
