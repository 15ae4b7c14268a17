using UnityEngine;

/// <summary>
/// Animates the shown money from its current value to a running target over one second.
/// </summary>
public class MoneyCountup : MonoBehaviour
{
	/// <summary>
	/// 内部タイマー.
	/// </summary>
	double timer;
	
	/// <summary>
	/// カウント開始位置.
	/// </summary>
	int startCount;

	/// <summary>
	/// カウント最大値.
	/// </summary>
	public int maxCount;
				
	/// <summary>
	/// 各処理.
	/// </summary>
	System.Action funcState = null;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (null != funcState) {
			funcState();
		}
	}
	
	/// <summary>
	/// 金額設定.
	/// </summary>
	/// <param name="count"></param>
	public void SetCountMax(int count){
		// Starts from the value currently shown, so a second call during a count carries on
		// smoothly instead of jumping.
		startCount = (int)this.GetLerpCount();
		// Adds to the target instead of replacing it, so successive rewards pile up.
		maxCount += count;
		timer = 0.0;

		this.funcState = StateCountup;
	}
	
	/// <summary>
	/// カウントを増やす.
	/// </summary>
	void StateCountup (){
		this.timer += Time.deltaTime;
		
		if (ScreenBattle.Instance != null) {
			ScreenBattle.Instance.SetMainMenuMoneyText((int)this.GetLerpCount());
		}
		
		// The state ends once timer reaches 1, having already written the value lerped at that
		// time.
		if(1.0 <= this.timer)
		{
			this.funcState = null;
		}
	}

	/// <summary>
	/// カウント計算.
	/// </summary>
	/// <return>計算結果.</return>
	double GetLerpCount()
	{
		return Mathd.Lerp(startCount, maxCount, this.timer);
	}
	
}
