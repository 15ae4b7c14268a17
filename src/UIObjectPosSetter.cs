/*
 * Sets this object's local position to the point GetScreen2D returns plus an offset, either on
 * every frame while targetObj is set or once through SetPositionSingleAction.
 */
using UnityEngine;

//GarbezaUI用の位置調整用じゃ！
public partial class UIObjectPosSetter : MonoBehaviour {

    public GameObject targetObj = null;	//セット先のオブジェクト
	public GameObject singleActionTargetObj = null;		// 一回目の処理で使うオブジェクト

    // オフセット設定
    public Vector3 offset {get; set;}

	// Use this for initialization
	void Start ()
    {
	    
	}
	
	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
        // ターゲットオブジェクトがあるなら位置設定する
        if (targetObj != null)
        {
            Vector3 screenPos;
            bool isEnd = GetScreen2D(out screenPos);
            // When GetScreen2D reports failure, the position is left as it was.
            if (isEnd)
            {
                screenPos = new Vector3(screenPos.x + offset.x, screenPos.y+ offset.y, screenPos.z + offset.z);
                transform.localPosition = screenPos;
            }
        }
	}

	/// <summary>
	/// ターゲットに対して一度だけ合わせる
	/// </summary>
	public void SetPositionSingleAction()
	{
		// Only the presence of singleActionTargetObj is checked; the position itself still comes
		// from GetScreen2D.
		if (singleActionTargetObj != null)
		{
			Vector3 screenPos;
			bool isEnd = GetScreen2D(out screenPos);
			if (isEnd)
			{
				screenPos = new Vector3(screenPos.x + offset.x, screenPos.y+ offset.y, screenPos.z + offset.z);
				transform.localPosition = screenPos;
			}
		}
	}

}
