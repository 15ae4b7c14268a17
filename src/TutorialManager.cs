/*
 * Holds tutorial progress flags and the tutorial party in a single shared instance.
 * IsTutorialQuest compares the selected quest id with a fixed number. MakeTutorialCharacterList
 * builds the party from the deck in use plus one extra character. ShowTutorialStory hides the
 * enemy turn text and HP gauge while a tutorial window is open and restores them before running
 * the caller's callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialManager {
    private bool stepKizuna;
    private bool stepItem;
    private bool stepAdvance;
    private bool stepMenchi;
    private bool stepMenchiLockPull;
    private bool stepMenchiTarget;
    private bool stepSpecialSkill;
    private bool stepBossDrop;

    private bool tappedMenchiIcon;
    private bool holdDisableMenchi; // IsEnabledなmenchiがいるかどうかは別に
    private bool tutorialTanka;
    private bool destoryBoss;

    private List<Character> characterList;
    /// <summary>
    /// The quest id that IsTutorialQuest compares against.
    /// </summary>
    private readonly int tutorialQuestId = 999;
    private CharaId chara4th = CharaId.RiMay009_004;

    private TutorialManager() {
        // tutorialTanka starts true; every other flag starts false.
        tutorialTanka = true;
    }

    private static TutorialManager instance = new TutorialManager();
    public static TutorialManager GetInstance() {
        return instance;
    }

    public bool IsTutorialQuest() {
        return ((int)Mirabex.Data.UserStatus.SelectQuestId) == tutorialQuestId;
    }

    public bool StepKizuna {
        get {
            return stepKizuna;
        }
        set {
            stepKizuna = value;
        }
    }

    public bool StepItem {
        get {
            return stepItem;
        }
        set {
            stepItem = value;
        }
    }

    public bool StepAdvance {
        get {
            return stepAdvance;
        }
        set {
            stepAdvance = value;
        }
    }

    public bool StepMenchi {
        get {
            return stepMenchi;
        }
        set {
            stepMenchi = value;
        }
    }

    public bool StepMenchiLockPull {
        get {
            return stepMenchiLockPull;
        }
        set {
            stepMenchiLockPull = value;
        }
    }

    public bool StepMenchiTarget {
        get {
            return stepMenchiTarget;
        }
        set {
            stepMenchiTarget = value;
        }
    }

    public bool TutorialTanka {
        get {
            return tutorialTanka;
        }
        set {
            tutorialTanka = value;
        }
    }

    public bool StepSpecialSkill {
        get {
            return stepSpecialSkill;
        }
        set {
            stepSpecialSkill = value;
        }
    }

    public bool StepBossDrop {
        get {
            return stepBossDrop;
        }
        set {
            stepBossDrop = value;
        }
    }

    public bool DestoryBoss {
        get {
            return destoryBoss;
        }
        set {
            destoryBoss = value;
        }
    }

    public bool TappedMenchiIcon {
        get {
            return tappedMenchiIcon;
        }
        set {
            tappedMenchiIcon = value;
        }
    }

    public bool HoldDisableMenchi {
        get {
            return holdDisableMenchi;
        }
        set {
            holdDisableMenchi = value;
        }
    }

    public CharaId Chara4thId {
        get {
            return chara4th;
        }
        set {
            chara4th = value;
        }
    }

    public void SetTutorialCharacter(List<Character> list) {
        characterList = list;
    }

    public List<Character> GetTutorialCharacterList() {
        return characterList;
    }

    public void MakeTutorialCharacterList() {
        User.UserStatus status = Mirabex.Data.UserStatus;
        User.UserDeck userDeck = Mirabex.Data.UserDeck;
        // UsingDeckId is 1-based; deck 1 is DeckList[0].
        Deck deck = userDeck.DeckList[status.UsingDeckId -1];     
        characterList = new List<Character>();
        characterList.Add(deck.DeckFirstCharacter);
        characterList.Add(deck.DeckSecondCharacter);
        characterList.Add(deck.DeckThirdCharacter);
        // The fourth member is built from Chara4thId, so changing that property before this call
        // changes the party.
        characterList.Add(Character.MakeCollectionData(Chara4thId));
    }

    public void ShowTutorialStory(int step, System.Action func) {
        EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(false); // 敵のターン数が寝る
        EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(false); // 敵のHPが寝る
        // When ScreenBattle.Instance is null, no window opens. The turn text and gauge then stay
        // hidden, and func is never called.
        if(ScreenBattle.Instance)
            ScreenBattle.Instance.CreateTutorialWindow(step,() => {
            EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(true);
            EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(true);
            // The callback runs only after both displays have been switched back on.
            func();
        });
    }
}
