/*
 * Plays a level-up result screen as a chain of sprite animations, where each animation's finish
 * callback starts the next step. On initialization it builds three UI prefabs, fades the music
 * down and plays ResultUtsuwa. When ResultUtsuwa ends, it is hidden, ResultLvUp is filled with
 * rank gains and shown, and the music is restored. When ResultLvUp ends, the ScreenTouch button
 * appears; tapping it tears everything down and picks the next screen or scene. Every step finds
 * its parts in PartsRootDictionary by enum-name strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Mirabex.Data;

public class ScreenLevelUp : ScreenControllerBase {
    public enum PrefabName {
        ResultLvUp, ResultUtsuwa, ScreenTouch
    }

    // 動的に生成した Prefab プールの辞書
    private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
    /// <summary>
    /// Keyed by PrefabName; each entry's float map is passed as-is to
    /// MirabexUIUtility.CreateUIPrefabInstance when the screen is built.
    /// </summary>
    private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
    private MusicVolumeFader musicFader;

    public ScreenLevelUp() {
    }

    /**
     * AttachedPrefab / Prefab の初期化情報設定
     */
    public void SetPrefabInitParams() {
        // Dictionary.Add throws on a repeated key, so this may run only while PartsRootInitInfo is
        // empty; DestroyUIPrefabInstance replaces it with an empty dictionary so a later build can
        // add the entries again.
        this.PartsRootInitInfo.Add(PrefabName.ResultLvUp, new Dictionary<string, float>{
            { "loop", 1 },
            { "isClear", 0 },
            { "startFrame", -1 },
            { "endFrame", -1 }
        });
        this.PartsRootInitInfo.Add(PrefabName.ResultUtsuwa, new Dictionary<string, float>{
            { "loop", 1 },
            { "isClear", 0 },
            { "startFrame", -1 },
            { "endFrame", -1 }
        });
        this.PartsRootInitInfo.Add(PrefabName.ScreenTouch, new Dictionary<string, float>{ });
    }

    public override bool FuncInitialize() {
        Toolbox.ScreenSlideManager.IsSlide = false;
        this.CreateUIPrefabInstance();
        this.ShowUtsuwa();
        return true;
    }

    public void CreateUIPrefabInstance() {
        this.SetPrefabInitParams();
        // Each enum value's name is both the prefab name passed on and the string the later steps
        // use to look up PartsRootDictionary.
        PrefabName[] prefabNames = this.PartsRootInitInfo.Keys.ToArray();
        foreach(PrefabName name in prefabNames) {
            string prefabName = name.ToString();
            MirabexUIUtility.CreateUIPrefabInstance(prefabName, this.PartsRootInitInfo[name], this.PartsRootDictionary);
        }
    }

    public void DestroyUIPrefabInstance() {
        foreach (var partsRoot in this.PartsRootDictionary) {
            partsRoot.Value.DestroyUIObject();
        }
        // Replacing both dictionaries drops every reference to the destroyed parts, so later
        // ContainsKey checks fail and nothing destroyed is shown again.
        this.PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
        this.PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
    }

    public void ShowUtsuwa() {
        // The fader is kept in musicFader because AnimationChainLevelUp calls FadeReturn on it;
        // running that method before this one would hit a null fader.
        this.musicFader = this.gameObject.AddComponent<MusicVolumeFader>();
        this.musicFader.FadeMusicTrigger (
            Toolbox.AudioManager.volumeMusic,
            0.2f,
            0.5);

        string prefabName = PrefabName.ResultUtsuwa.ToString();
        // Each step checks ContainsKey, so a missing prefab is skipped silently; its finish
        // callback is then never set and the chain ends there.
        if (this.PartsRootDictionary.ContainsKey(prefabName)) {
            this.PartsRootDictionary[prefabName].SetSpriteAnimationFinishCallBack("ResultUtsuwa", AnimationChainLevelUp);
            MenuAudioManager.Play(MenuAudioManager.MenuSE.LevelUp);
            this.PartsRootDictionary[prefabName].SetActive(true);
        }
    }

    public void AnimationChainLevelUp(SsSprite sprite) {
        string prefabName = PrefabName.ResultUtsuwa.ToString();
        if (this.PartsRootDictionary.ContainsKey(prefabName)) {
            this.PartsRootDictionary[prefabName].SetActive(false);
        }

        prefabName = PrefabName.ResultLvUp.ToString();
        if (this.PartsRootDictionary.ContainsKey(prefabName)) {
            UserParamUnit afterRankParam = Static.UserParam.get(UserStatus.Rank);
            UserParamUnit beforeRankParam = Static.UserParam.get(UserStatus.BeforeRank);

            this.PartsRootDictionary[prefabName].SetChildText("ResultText1", string.Format(Toolbox.SystemText.Get("screen_levelup01"), UserStatus.BeforeRank, UserStatus.Rank));
            string resultText2 = string.Empty;
            // resultText2 has the stamina line only if stamina rose, then the screen_levelup02
            // text wrapped in newlines, then the friend line only if the friend value rose; e.g.
            // equal stamina and a friend rise gives "\n" + 02 text + "\n" + 04 text.
            if (beforeRankParam.Stamina < afterRankParam.Stamina) {
                resultText2 += string.Format(Toolbox.SystemText.Get("screen_levelup03"), afterRankParam.Stamina);
            }
            resultText2 += "\n" + Toolbox.SystemText.Get("screen_levelup02") + "\n";
            if (beforeRankParam.Friend < afterRankParam.Friend) {
                resultText2 += string.Format(Toolbox.SystemText.Get("screen_levelup04"), afterRankParam.Friend);
            }
            this.PartsRootDictionary[prefabName].SetChildText("ResultText2", resultText2);
            
            this.PartsRootDictionary[prefabName].SetSpriteAnimationFinishCallBack("ResultLvUp", ShowScreenTouch);
            this.PartsRootDictionary[prefabName].SetActive(true);
        }

        // This runs even when ResultLvUp is missing, so the music is restored whether or not the
        // second animation plays.
        this.musicFader.FadeReturn(-1.0);
    }

    private void ShowScreenTouch(SsSprite sprite) {
        string prefabName = PrefabName.ScreenTouch.ToString();
        if (this.PartsRootDictionary.ContainsKey(prefabName)) {
            var button = this.PartsRootDictionary[prefabName].GetButtonComponent("ScreenTouch");
            // Without the ScreenTouch button the overlay stays hidden and no tap can leave this
            // screen.
            if (button != null) {
                button.OnTapDelegate = TappedScreenTouch;
                this.PartsRootDictionary[prefabName].SetActive(true);
            }
        }
    }

    private void TappedScreenTouch(UnityEngine.GameObject obj) {
        this.DestroyUIPrefabInstance();
        bool isFriend = false;
        if (Mirabex.Data.UserStatus.SelectHelper != null) {
            isFriend = Mirabex.Data.UserStatus.SelectHelper.IsFriend;
        }

        var ismulti = Toolbox.PhotonConnector.IsMultiplay ||
                   Toolbox.BlueToothConnector.IsMultiplay ||
                   Mirabex.Data.UserStatus.IsSelectQuestMulti;
        // && binds tighter than ||, so the friend screen is chosen in two cases: solo play with a
        // non-friend or absent helper, or multiplay when neither NetworkMultiPlay nor Multiplay
        // reports a friend. Solo play with a friend helper takes the else branch instead.
        if(!ismulti && isFriend == false || (ismulti && (
            Mirabex.Data.NetworkMultiPlay.IsThereFriend() == false &&
            Mirabex.Data.Multiplay.IsThereFriend() == false))) {
            Toolbox.UIManager.SetNextScreen("ScreenMultiResultFriend");
        } else {
            UI.FadeOut(
                0.2f,
                UnityEngine.Color.black,
                "FadeGUI",
                () => {
                    Toolbox.NetworkManager.Setup(NetworkManager.Type.ToHome, true);
                    Toolbox.NetworkManager.SetParam_ToHome();
                    // The connect callback ignores its result code, so the Main scene loads
                    // whatever the connection outcome.
                    Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect((code) => {
                        Toolbox.SceneManager.ChangeScene("Main");
                    }));
                }
            );
        }
    }
}
