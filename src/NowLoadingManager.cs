/*
 * Shows and hides a full-screen loading overlay built from one "Loading" UI prefab instance, and
 * plays its sprite animation in three phases. Start registers the manager on Toolbox and creates
 * the instance. ShowNowLoading can fade the screen to black and plays an intro. The intro's finish
 * callback fills in the labels and loops a short idle range. StopNowLoading clears the labels and
 * plays an outro, and its finish callback hides the instance and restores the intro range.
 * isShowing pairs every show with one stop, and isEnable can switch both off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NowLoadingManager : MonoBehaviour, IManager
{
    // プレハブ用の各パラメータ
    private const string prefabName = "Loading";
    /// <summary>
    /// Set true by either show method. It goes back to false in StopNowLoading, or in the FadeIn
    /// coroutine when a fade-in is pending. While it is true a second show is ignored, and while it
    /// is false a stop is ignored.
    /// </summary>
    private bool isShowing;
    private const string textSystemId1 = "lbl_sys_0006";
    private const string textSystemId2 = "sys_msg_0001";
    private const string textSystemId3 = "lbl_sys_0007";
    private const float animationSpeed = 0.2f;
    /// <summary>
    /// While this is true, Update writes the asset manager's load progress into LoadingText4 every
    /// frame. ShowNowLoading and SetText turn it on, and ClearText turns it off.
    /// </summary>
    private bool isText4 = false;

    // UI 画像の初期データ
    private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
    /// <summary>
    /// Holds the initial animation parameters under the prefab name. StopNowLoadingFinishCallBack
    /// reads startFrame and endFrame back from here to restore the intro range.
    /// </summary>
    private Dictionary<string, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<string, Dictionary<string, float>>();
    /// <summary>
    /// When this is false, ShowNowLoading, InstantShowNowLoading and StopNowLoading all return
    /// without doing anything.
    /// </summary>
    private bool   isEnable = true;
    /// <summary>
    /// Records whether the last ShowNowLoading faded out. StopNowLoading fades back in only when
    /// this is true.
    /// </summary>
    private bool   isFade = true;

    // テキスト用
    private string Text1 = string.Empty;
    private string Text2 = string.Empty;
    private string Text3 = string.Empty;
    private UILabel mLoadText;

    void Start ()
    {
        Toolbox.NowLoadingManager = this;
        CreateUIPrefabInstance();
    }

    /// <summary>
    /// The label shows count/max, for example 3 of 10 loads gives "3/10". It updates only while the
    /// asset manager reports it is loading, so the last value stays on screen once loading ends.
    /// </summary>
    void Update()
    {
        if (isText4 &&
            PartsRootDictionary != null &&
            PartsRootDictionary.ContainsKey(prefabName))
        {
            if (Toolbox.AssetManager.IsLoading())
                PartsRootDictionary[prefabName].SetChildText("LoadingText4", Toolbox.AssetManager.GetGeneralLoadCount() + "/" + Toolbox.AssetManager.GetGeneralLoadCountMax());
        }
    }

    private void SetPrefabInitParams()
    {
        PartsRootInitInfo.Add(prefabName, new Dictionary<string, float>
        {
            {"loop",1},               	// 0でループ以外は指定回数　1はアニメーション終了時に終了
            {"isClear",0},              // 0でアニメの再生開始時にスプライトを削除, 1はアニメーション終了時に削除
            {"startFrame",0},        	// 開始フレーム
            {"endFrame",16},         	// 全体のループを行う終了フレーム
            {"depth",51},             	// 描画深度
        });
    }

    /// <summary>
    /// SetPrefabInitParams must run first because the creation call reads the entry it adds.
    /// Running this a second time would throw, since Dictionary.Add rejects a duplicate key.
    /// </summary>
    private void CreateUIPrefabInstance()
    {
        // パラメータを登録する
        SetPrefabInitParams();

        // プレハブオブジェクトを生成
        MirabexUIUtility.CreateUIPrefabInstance(prefabName, PartsRootInitInfo[prefabName],PartsRootDictionary, false);
    }

    /// <summary>
    /// For each of the three labels, an empty stored text falls back to a localized system text ID,
    /// and any other value is shown as literal text. For example, after ShowNowLoading("Saving"),
    /// LoadingText1 reads "Saving" while labels 2 and 3 use their system IDs. InstantShowNowLoading
    /// does not set the stored texts, so it shows whatever is left; after a ClearText that means
    /// the system IDs.
    /// </summary>
    private void SetText()
    {
        if (PartsRootDictionary.ContainsKey(prefabName))
        {
            // テキスト
            if (Text1 == string.Empty)
            {
                PartsRootDictionary[prefabName].SetChildTextId("LoadingText1",textSystemId1);
            }
            else
            {
                PartsRootDictionary[prefabName].SetChildText("LoadingText1", Text1);
            }

            if (Text2 == string.Empty)
            {
                PartsRootDictionary[prefabName].SetChildTextId("LoadingText2", textSystemId2);
            }
            else
            {
                PartsRootDictionary[prefabName].SetChildText("LoadingText2", Text2);
            }

            if (Text3 == string.Empty)
            {
                PartsRootDictionary[prefabName].SetChildTextId("LoadingText3", textSystemId3);
            }
            else
            {
                PartsRootDictionary[prefabName].SetChildText("LoadingText3", Text3);
            }

            
            isText4 = true;
        }
    }

    /// <summary>
    /// Both the text ID and the literal text of all four labels are blanked. The stored texts are
    /// reset so the next show falls back to the system IDs, and the progress counter stops.
    /// </summary>
    private void ClearText()
    {
        if (PartsRootDictionary.ContainsKey(prefabName))
        {
            PartsRootDictionary[prefabName].SetChildTextId("LoadingText1", string.Empty);
            PartsRootDictionary[prefabName].SetChildTextId("LoadingText2", string.Empty);
            PartsRootDictionary[prefabName].SetChildTextId("LoadingText3", string.Empty);
            PartsRootDictionary[prefabName].SetChildTextId("LoadingText4", string.Empty);

            PartsRootDictionary[prefabName].SetChildText("LoadingText1", string.Empty);
            PartsRootDictionary[prefabName].SetChildText("LoadingText2", string.Empty);
            PartsRootDictionary[prefabName].SetChildText("LoadingText3", string.Empty);
            PartsRootDictionary[prefabName].SetChildText("LoadingText4", string.Empty);
            
            Text1 = string.Empty;
            Text2 = string.Empty;
            Text3 = string.Empty;

            isText4 = false;
        }
    }

    /// <summary>
    /// Ignored unless the instance exists, nothing is showing and the manager is enabled. The
    /// optional fade-out takes one second to black on "FadeGUI". The texts are only stored here and
    /// are applied when the intro animation finishes.
    /// </summary>
    public void ShowNowLoading(string text1 = "" ,string text2 = "", string text3 = "", bool fadeout= true)
    {
        if (PartsRootDictionary.ContainsKey(prefabName) && isShowing == false && isEnable)
        {
            if (fadeout == true)
            {
                Toolbox.UIManager.FadeOut(1.0f, Color.black, "FadeGUI", null, false);
            }

            Text1  = text1;
            Text2 = text2;
            Text3 = text3;

            // The callback is registered before playback so that the end of the intro, frames 0 to
            // 16 from the init parameters, switches to the idle loop.
            PartsRootDictionary[prefabName].SetSpriteAnimationFinishCallBack("LoadingAnim", ShowNowLoadingFinishCallBack);
            PartsRootDictionary[prefabName].SetActive(true);
            PartsRootDictionary[prefabName].PlaySpriteAnimation("LoadingAnim", false); 
            isShowing = true;
            // Turned on now so the progress counter updates during the intro, before SetText runs.
            isText4 = true;
            isFade = fadeout;
        }
    }

    /// <summary>
    /// Moves to the idle phase. It clears the callback so the loop does not call back into this
    /// method, then loops frames 16 to 20 with loop count 0, which means endless per the init
    /// comment, at speed 0.2.
    /// </summary>
    private void ShowNowLoadingFinishCallBack(SsSprite sprite)
    {
        if (PartsRootDictionary.ContainsKey(prefabName))
        {
            SetText();

            PartsRootDictionary[prefabName].SetSpriteAnimationFinishCallBack("LoadingAnim", null);
            PartsRootDictionary[prefabName].SetSpriteAnimationFrameRange("LoadingAnim", 16f, 20f, false);
            PartsRootDictionary[prefabName].SetSpriteAnimationLoopNum("LoadingAnim", 0);
            PartsRootDictionary[prefabName].SetSpriteAnimationSpeed("LoadingAnim", animationSpeed);

            PartsRootDictionary[prefabName].PlaySpriteAnimation("LoadingAnim", false);
        }
    }



    /// <summary>
    /// Plays the outro, frames 20 to 59, once at full speed, and the finish callback then hides the
    /// instance.
    /// </summary>
    public void StopNowLoading()
    {
        if (PartsRootDictionary.ContainsKey(prefabName) && isShowing == true && isEnable)
        {
            ClearText();

            PartsRootDictionary[prefabName].SetSpriteAnimationFinishCallBack("LoadingAnim", StopNowLoadingFinishCallBack);
            PartsRootDictionary[prefabName].SetSpriteAnimationFrameRange("LoadingAnim", 20f, 59f, false);
            PartsRootDictionary[prefabName].SetSpriteAnimationLoopNum("LoadingAnim", 1);
            PartsRootDictionary[prefabName].SetSpriteAnimationSpeed("LoadingAnim", 1.0f);

            PartsRootDictionary[prefabName].PlaySpriteAnimation("LoadingAnim", false);

            // The screen fades back in only if the UI is still faded out and the matching show
            // asked for a fade. In that case isShowing stays true until the coroutine starts the
            // fade-in, so no new show can begin meanwhile.
            if (Toolbox.UIManager.IsFadeOut && isFade)
            {
                StartCoroutine(FadeIn());
            }
            else
            {
                isShowing = false;
            }
        }
    }

    /// <summary>
    /// Polls every 0.5 s while a fade is still running and gives up after 5 s, which is ten polls.
    /// It then fades in from black over one second.
    /// </summary>
    IEnumerator FadeIn()
    {
        float waitTime = 0.5f;
        float nowWaitTime = 0.0f;
        float maxWaitTime = 5.0f;

        while (Toolbox.UIManager.IsFading && nowWaitTime < maxWaitTime)
        {
            yield return new WaitForSeconds(waitTime);
            nowWaitTime += waitTime;
        }

        Toolbox.UIManager.FadeIn(1.0f, Color.black, "FadeGUI");
        isShowing = false;
    }

    /// <summary>
    /// Hides the overlay and restores the frame range to startFrame and endFrame, 0 to 16, so the
    /// next ShowNowLoading plays the intro again.
    /// </summary>
    private void StopNowLoadingFinishCallBack(SsSprite sprite)
    {
        if (PartsRootDictionary.ContainsKey(prefabName))
        {
            PartsRootDictionary[prefabName].SetActive(false);
            
            PartsRootDictionary[prefabName].SetSpriteAnimationFinishCallBack("LoadingAnim", null);
            PartsRootDictionary[prefabName].SetSpriteAnimationFrameRange("LoadingAnim", PartsRootInitInfo[prefabName]["startFrame"], PartsRootInitInfo[prefabName]["endFrame"], false);

            
        }
    }


    /// <summary>
    /// Skips the fade and the intro and goes straight to the labelled idle loop. isFade keeps its
    /// earlier value, and StopNowLoading then uses that value.
    /// </summary>
    public void InstantShowNowLoading()
    {
        if (PartsRootDictionary.ContainsKey(prefabName) && isShowing == false && isEnable)
        {
            SetText();

            PartsRootDictionary[prefabName].SetSpriteAnimationFrameRange("LoadingAnim", 16f, 20f, false);
            PartsRootDictionary[prefabName].SetSpriteAnimationLoopNum("LoadingAnim", 0);
            PartsRootDictionary[prefabName].SetSpriteAnimationSpeed("LoadingAnim", animationSpeed);

            PartsRootDictionary[prefabName].PlaySpriteAnimation("LoadingAnim", false);

            PartsRootDictionary[prefabName].SetActive(true);

            isShowing = true;
        }
    }


    public void SetEnableNowLoading(bool flag)
    {
        isEnable = flag;
    }

    /// <summary>
    /// Overrides whether the next StopNowLoading fades the screen back in.
    /// </summary>
    public void SetFade(bool flag)
    {
        isFade = flag;
    }

}
