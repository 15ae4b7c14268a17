/*
 * Adds GetActive, which reports whether a GameObject is active with its parents considered.
 */
using UnityEngine;

public static class GameObjectExtensions 
{
    // GameObject.activeがdepricatedになったけど、同じ様な処理を継続して利用したい人向け

    public static bool GetActive(this GameObject target)
    {
        return target.activeInHierarchy;
    }
}
