using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Runs timed commands in list order. The list must be sorted by startframe, because the loop stops
/// at the first command that is not yet due.
/// </summary>
public class ScriptSheet : MonoBehaviour
{
	//==============================================================================
	// メンバ変数
	//==============================================================================
    public List<ScriptCommandBase> command_;
	private List<ScriptSheet> childlen_;

	private float timer_;
    private int command_counter_;

    private string ability_args_ = string.Empty; // アビリティ関数の引数

    //debug use
    int debug_counter;
    bool is_debug;

	//==============================================================================
	// プロパティ
	//==============================================================================

    /// <summary>
    /// アビリティ用引数
    /// </summary>
	public string AbilityArgs
	{
        set { ability_args_ = value; }
		get { return ability_args_; }
	}

    /// <summary>
    /// 終了フラグ
    /// </summary>
    public bool IsEnd
    {
        get;
        set;
    }

	//==============================================================================
	// 関数
	//==============================================================================

    /// <summary>
    /// スクリプトを初期化する
    /// </summary>
    public void Reset()
    {
        timer_ = 0;
        IsEnd = false;
    }

    /// <summary>
    /// スクリプト
    /// </summary>
	public void CommandUpdate()
	{
        if (command_ == null) { return; }
        if (command_.Count <= 0) { return; }

        if (this.IsEnd) { return; }

        timer_ += Time.deltaTime;

        // Several commands can fire in one frame if their times have already passed.
        while(true)
        {
            // A finished child sheet also ends this sheet.
            if (IsEndCheck())
            {
                this.End();
                break;
            }

            if (timer_ >= command_[command_counter_].startframe / 30)
            {
                command_[command_counter_].CallScript(this);
                ++command_counter_;
            }
            else { break; }

            if (IsEndCheck())
            {
                this.End();
                break;
            }
        }

        debug_counter++;
        if (is_debug)
        {
        }
	}

    /// <summary>
    /// 終了判定
    /// </summary>
    private bool IsEndCheck()
    {
        if (command_counter_ >= command_.Count)
        {
            return true;
        }

        if (childlen_ != null)
        {
            foreach (ScriptSheet sheet in childlen_)
            {
                if (sheet == null) { continue; }

                if (sheet.IsEnd)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// チェインスキップ
    /// </summary>
    public void ChainSkip()
    {
        while (true)
        {
            if (command_[command_counter_].method.CompareTo("ChainSkipTiming") != 0)
            {
                break;
            }

            command_counter_++;

            if (command_counter_ >= command_.Count)
            { 
                command_counter_ = 0;
                break; 
            }
        }

        // The sheet jumps to that command's time, so commands before it are treated as already
        // due.
        timer_ = command_[command_counter_].startframe / 30;
    }

    /// <summary>
    /// スクリプトを開始する
    /// </summary>
    private void StartScript(string args)
    {
        timer_ = 0;
    }

    /// <summary>
    /// スクリプトを終了する
    /// </summary>
    private void EndScript(string args)
    {
        End();
    }

    /// <summary>
    /// スクリプトのリセット
    /// </summary>
    private void ResetScript(string args)
    {
        Reset();
        command_counter_ = 0;
    }

    /// <summary>
    /// スクリプトのセット
    /// </summary>
    public void SetScriptSheet(ScriptSheet sheet)
    {
        if (childlen_ == null)
        {
	        childlen_ = new List<ScriptSheet>();
        }

        sheet.transform.parent = this.gameObject.transform;
        childlen_.Add(sheet);
    }

    /// <summary>
    /// スクリプトの終了
    /// </summary>
    private void End()
    {
        IsEnd = true;

		if( childlen_ != null )
		{
        	childlen_.Clear();
		}
    }
}
