/*
 * Friendly-fire skill that fires a volley of missiles from its holder at enemies. OnInit builds a
 * pool of MissileCount inactive effect objects once. OnLaunchSkill picks a target for each
 * missile, staggers their start times and shows them. OnUpdate moves each active missile along a
 * curved path to the target's position at launch, deals damage on arrival and sets IsFinished once
 * no missile is active. Missiles do not follow a target that moves after launch.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using static Mirabex.Data;

public class FriendlyFireSkillGuidedMissile : AFriendlyFireSkill
{
    /// <summary>
    /// This is the pool size, and it is read only in OnInit, so changing it afterwards has no
    /// effect on the pool.
    /// </summary>
    public int MissileCount = 5;
    public float DelayBetweenMissile = 0.2f;
    public float HeightOffset = 0.4f;
    List<MissileData> Missiles = new List<MissileData>();

    /// <summary>
    /// Per-missile flight state: timer starts at a negative delay, and flight lasts MaxTime seconds
    /// once the timer passes zero.
    /// </summary>
    private class MissileData
    {
        public bool IsActive;
        public float MaxTime = 0.4f;
        public float timer;
        public EnemyBean Target;
        public Vector3 FromPos = Vector3.zero;
        public Vector3 ToPos = Vector3.zero;
        public GameObject MissileObj;
    }

    protected override void OnInit()
    {
        // Missiles live in a container under the holder's parent rather than under the holder
        // itself.
        GameObject container = new GameObject("MissileContainer "+Holder.gameObject.name);
        container.transform.parent = Holder.transform.parent;
        for(int i = 0; i < MissileCount; i++)
        {
            MissileData d = new MissileData();
            d.MissileObj = Toolbox.ObjectManager.CreateObject("e502") as GameObject;
            if(d.MissileObj == null)
            {
                // A failed load marks the skill invalid and stops building; missiles created
                // before the failure stay in the pool.
                IsValid = false;
                return;
            }
            d.MissileObj.transform.parent = container.transform;
            d.MissileObj.transform.localPosition = Vector3.zero;
            d.MissileObj.transform.localRotation = Quaternion.identity;
            d.MissileObj.name += " " + Holder.gameObject.name;
            if (d.MissileObj.GetComponent<AutoDeactivate>() == null)
            {
                d.MissileObj.AddComponent<AutoDeactivate>();    
            }
            d.MissileObj.SetActive(false);
            Missiles.Add(d);
        }
    }

    Vector3 GetFromPosition()
    {
        // Start point is above the holder, jittered by up to 0.5 units in any direction.
        return Holder.transform.position + Vector3.up * HeightOffset + UnityEngine.Random.insideUnitSphere * 0.5f;
    }
    Vector3 GetTargetPosition(EnemyBean target)
    {
        return (Vector3)target.Position + Vector3.up * HeightOffset;
    }

    protected EnemyBean GetEnemyTarget(int currentMissile)
    {
        // Picks a target per missile index. Keys are sorted ascending for even indices and
        // descending for odd ones, and the entry at the missile's index is moved to the front.
        // Then one stat rule picks the target. For example, with Zako0, Zako1 and Zako2, missile 1
        // sorts to Zako2, Zako1, Zako0 and reorders to Zako1, Zako2, Zako0.
        Dictionary<string, EnemyModelBean> dict = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
        System.Collections.Generic.KeyValuePair<string, EnemyModelBean> output = new KeyValuePair<string, EnemyModelBean>();

        List<KeyValuePair<string, EnemyModelBean>> targetList = new List<KeyValuePair<string, EnemyModelBean>>();
        foreach (KeyValuePair<string, EnemyModelBean> p in dict)
        {
            targetList.Add(p);
        }

        // 標的を名前順に並べる。奇数番目のミサイルは逆順
        targetList.Sort(
            (KeyValuePair<string, EnemyModelBean> x, KeyValuePair<string, EnemyModelBean> y)
            => x.Key.CompareTo(y.Key) * ((currentMissile % 2 == 0) ? 1 : -1)
            );

        // 一本ずつの標的が優先されるように並び替え
        if (targetList.Count > currentMissile)
        {
            targetList.Insert(0, targetList[currentMissile]);
            targetList.RemoveAt(currentMissile + 1);
        }

        // Comparisons are strict, so on ties the earliest entry wins, which favours the entry
        // moved to the front.
        bool firstEntryFlag = false;
        foreach (KeyValuePair<string, EnemyModelBean> p in targetList)
        {
            if (!firstEntryFlag)
            {
                output = p;
                firstEntryFlag = true;
            }

            // Index % 6 selects the rule: 0 lowest CurrentHp, 1 highest CurrentHp, 2 lowest
            // Attack, 3 highest Attack, 4 lowest MaxHp, 5 highest Speed.
            if (currentMissile % 6 == 0 && output.Value.MonsterData.CurrentHp > p.Value.MonsterData.CurrentHp) { output = p; }
            if (currentMissile % 6 == 1 && output.Value.MonsterData.CurrentHp < p.Value.MonsterData.CurrentHp) { output = p; }
            if (currentMissile % 6 == 2 && output.Value.MonsterData.Attack > p.Value.MonsterData.Attack) { output = p; }
            if (currentMissile % 6 == 3 && output.Value.MonsterData.Attack < p.Value.MonsterData.Attack) { output = p; }
            if (currentMissile % 6 == 4 && output.Value.MonsterData.MaxHp > p.Value.MonsterData.MaxHp) { output = p; }
            if (currentMissile % 6 == 5 && output.Value.MonsterData.Speed < p.Value.MonsterData.Speed) { output = p; }
        }

        // With an empty dictionary, output keeps its default and its key is null.
        return MonsterModelManager.GetInstance().GetEnemyBean(output.Key);
    }

    protected override void OnLaunchSkill()
    {
        List<EnemyBean> enemyBeanList = MonsterModelManager.GetInstance().GetEnemyBeanList();    // check whether at least one enemy model is valid

        for (int i = 0; i < Missiles.Count; i++)
        {
            // With no enemies, no missile is armed, so the skill is finished after this loop.
            if (enemyBeanList.Count <= 0) break;
            MissileData d = Missiles[i];
            d.FromPos = GetFromPosition();
            d.Target =  GetEnemyTarget(i);
            if (d.Target == null) continue;
            d.ToPos = GetTargetPosition(d.Target);
            // Staggered start: with a delay of 0.2, missile 3 begins at -0.6 and waits that long
            // before moving.
            d.timer = -DelayBetweenMissile * i;
            d.IsActive = true;
            d.MissileObj.transform.position = d.FromPos;
            d.MissileObj.GetComponent<AutoDeactivate>().StopAutoDeactivate();
            d.MissileObj.SetActive(true);
            d.MissileObj.GetComponent<ParticleSystem>().Play(true);
        }
        // If every target lookup returned null, nothing was armed and the skill ends at once.
        if (Missiles.Find(x => x.IsActive) == null)
        {
            IsFinished = true;
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        foreach (MissileData d in Missiles)
        {
            if (!d.IsActive) continue;
            d.timer += Time.deltaTime;
            // During the delay and the first moving frame the start point follows the holder.
            if(d.timer <= Time.deltaTime)
            {   // refresh the start position until the missile actually starts moving
                d.FromPos = GetFromPosition();
            }
            // Vector3.Slerp clamps t to 0..1, so a negative timer keeps the missile at FromPos.
            // Interpolating positions as vectors from the origin bends the path.
            Vector3 newpos = Vector3.Slerp(d.FromPos, d.ToPos, d.timer / d.MaxTime);
            Vector3 dir = (newpos - d.MissileObj.transform.position).normalized;
            if(dir != Vector3.zero)
            {
                d.MissileObj.transform.forward = dir;
            }
            d.MissileObj.transform.position = newpos;
            // On arrival the target is damaged once and the missile is retired; the last missile
            // to land ends the skill.
            if(d.timer >= d.MaxTime)
            {
                if(d.Target != null)
                {
                    SendDamageToEnemy(d.Target);
                }
                d.IsActive = false;
                d.MissileObj.GetComponent<ParticleSystem>().Stop(true);
                // Emission is stopped and the object is handed to AutoDeactivate with an argument
                // of 1 instead of being disabled here.
                d.MissileObj.GetComponent<AutoDeactivate>().LaunchAutoDeactivate(1);

                d.Target = null;
                if(Missiles.Find(x => x.IsActive) == null)
                {
                    IsFinished = true;
                }
            }
        }
    }

    protected override void OnStopSkill()
    {
    }
}
