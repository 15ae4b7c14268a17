/*
 * Maps each Tag value to its tag string through a table that is filled once when the single
 * instance is created. GetTagName throws KeyNotFoundException for any tag not added in Init.
 */
using UnityEngine;
using System.Collections.Generic;

public class TagManager {
    private Dictionary<Tag, string> tagDict = new Dictionary<Tag, string>();

    private TagManager() {
        Init();
    }

    private static TagManager instance = new TagManager();
    public static TagManager GetInstance() {
        return instance;
    }

    public string GetTagName(Tag tag) {
        return tagDict[tag];
    }

    private void Init() {
        tagDict.Add(Tag.Enemy, "Enemy");
        tagDict.Add(Tag.Player, "Player");
        tagDict.Add(Tag.EnemyBullet, "EnemyBullet");
    }
}
