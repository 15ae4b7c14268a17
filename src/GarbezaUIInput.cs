/*
 * Wraps a UIInput on the same object, adding one in Awake if it is missing and setting black text
 * and caret. It forwards submit and change events to callbacks given by the caller. strPrevUpdate
 * holds the last reported or submitted text, so updateFunc fires only when the text really
 * differs. Each public method does nothing while uiinput is null, so they depend on Awake having
 * run.
 */
using UnityEngine;

public class GarbezaUIInput : MonoBehaviour
{
	private UIInput		uiinput;
	// Submit時のコールバック
	public System.Action<string> submitFunc;
	// 値が更新された時
	public System.Action<string> updateFunc;

	/// <summary>
	/// Last text seen by InputSubmit or InputUpdate, and reset by ClearInputValue.
	/// </summary>
	private string strPrevUpdate = string.Empty;

	/// <summary>
	/// UIENINPUT.
	/// </summary>
	/// <value>The uiinput.</value>
	public UIInput UiInput
	{
		get { return uiinput; }
	}

	void Awake()
	{
		uiinput = gameObject.GetComponent<UIInput>();
		if( uiinput == null )
		{
			uiinput = gameObject.AddComponent<UIInput>();
		}
		uiinput.activeTextColor = Color.black;
		uiinput.caretColor = Color.black;

		// Submit時のイベント
		uiinput.onSubmit.Add( new EventDelegate( InputSubmit ) );
		// Update時のイベント
		uiinput.onChange.Add( new EventDelegate( InputUpdate ) );
	}

	void Start () {

	}

	void Update () {
	}

	/// <summary>
	/// 表示フォーマット等の登録.
	/// </summary>
	/// <param name="defaultText">初期テキスト.</param>
	/// <param name="submit">Submit時のコールバック.</param>
	/// <param name="update">値が更新された時のコールバック.</param>
	/// <param name="limit">文字数制限.</param>
	public void SetInputParam( string defaultText, System.Action<string> submit, System.Action<string> update, int limit=0 )
	{
		if( uiinput == null )
		{
			return;
		}

		uiinput.value = defaultText;
		uiinput.defaultText = defaultText;
		uiinput.characterLimit = limit;
		// Replaces any earlier callbacks rather than adding to them.
		submitFunc = submit;
		updateFunc = update;
	}

	/// <summary>
	/// 現在の値を取得する.
	/// </summary>
	/// <returns>UIINPUTに入力されている文字.</returns>
	public string GetCurrentValue()
	{
		if( uiinput == null )
		{
			return string.Empty;
		}

		return uiinput.value;
	}

	/// <summary>
	/// クリア処理.
	/// </summary>
	public void ClearInputValue()
	{
		if( uiinput == null )
		{
			return;
		}
		uiinput.value = string.Empty;
		// Resetting this means an entry equal to the old text is reported again.
		strPrevUpdate = string.Empty;
	}

	/// <summary>
	/// Submit (送信) 時の処理
	/// </summary>
	private void InputSubmit()
	{
		if( uiinput == null )
		{
			return;
		}
		// Recording the submitted text stops a later change event with the same text from firing
		// updateFunc.
		strPrevUpdate = uiinput.value;
		if( submitFunc != null )
		{
			submitFunc( uiinput.value );
		}
	}
	
	private void InputUpdate()
	{
		if( uiinput == null )
		{
			return;
		}
		// 値が更新された時
		if( uiinput.value == strPrevUpdate )
		{
			return;
		}

		strPrevUpdate = uiinput.value;

		if( updateFunc != null )
		{
			updateFunc( uiinput.value );
		}
	}
}
