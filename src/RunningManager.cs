/*
 * Keeps three boolean flags in one shared instance. reset sets all three to false; the constructor
 * also runs it, so the instance starts cleared, and callers can call it again to clear the flags.
 */
using UnityEngine;

public class RunningManager {
    private bool debugSelectQuest;
    private bool story;
    private bool readySpecialAttack;
    private RunningManager() {
        reset();
    }

    private static RunningManager instance = new RunningManager();
    public static RunningManager GetInstance() {
        return instance;
    }

    public void reset() {
        debugSelectQuest = false;
        story = false;
        readySpecialAttack = false;
    }

    public bool DebugSelectQuest {
        get {
            return debugSelectQuest;
        }
        set {
            debugSelectQuest = value;
        }
    }

    public bool Story {
        get {
            return story;
        }
        set {
            story = value;
        }
    }

    public bool ReadySpecialAttack {
        get {
            return readySpecialAttack;
        }
        set {
            readySpecialAttack = value;
        }
    }
}
