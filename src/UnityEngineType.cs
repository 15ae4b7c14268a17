/*
 * Maps five fully qualified UnityEngine type names to their Type objects, building the table on
 * the first lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityEngineType
{
    static Dictionary<string, Type> dictionary;

    static void Initialize()
    {
        dictionary = new Dictionary<string, Type>();
        dictionary.Add("UnityEngine.Object", typeof(UnityEngine.Object));
        dictionary.Add("UnityEngine.GameObject", typeof(UnityEngine.GameObject));
        dictionary.Add("UnityEngine.Material", typeof(UnityEngine.Material));
        dictionary.Add("UnityEngine.Texture2D", typeof(UnityEngine.Texture2D));
        dictionary.Add("UnityEngine.AnimationClip", typeof(UnityEngine.AnimationClip));
    }

    /// <summary>
    /// Keys must match exactly, so "UnityEngine.Texture2D" returns typeof(Texture2D), while
    /// "Texture2D" or any name outside the table returns null.
    /// </summary>
    public static Type GetType(string typeName)
    {
        if (dictionary == null)
        {
            Initialize();
        }

        Type type;

        if(dictionary.TryGetValue(typeName, out type))
        {
            return type;
        }
        else
        {
            return null;
        }
    }
}
