/*
 * Plays an explosion effect at the holder and, after a short delay, damages nearby enemies and
 * sets off the friendly-fire skill of nearby players. OnInit creates the effect once.
 * OnLaunchSkill moves it to the holder's current position, plays it and restarts the timer.
 * OnUpdate waits TimeBeforeFinish, then applies damage and the chain in the same update and marks
 * the skill finished.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendlyFireSkillExplosion : AFriendlyFireSkill {
	
	private GameObject explosionFX;

    public float Radius = 1.5f;

    public float TimeBeforeFinish = 0.2f;

    private float timer;

    /// <summary>
    /// FriendlyFireSkillExplosion2 overwrites this in its OnInit before calling this OnInit, which
    /// reads it.
    /// </summary>
    protected string FXName = "e500";

    protected override void OnInit()
    {
        explosionFX = Toolbox.ObjectManager.CreateObject(FXName) as GameObject;

        // A missing effect marks the skill invalid and skips the setup below.
        if (explosionFX == null) { IsValid = false; return; }

        explosionFX.transform.parent = Holder.transform.parent;
        explosionFX.transform.position = Holder.transform.position;

        explosionFX.gameObject.name += " " + Holder.gameObject.name;
    }

    private void SendDamageToEnemies()
    {
        List<EnemyBean> enemyBeanList = MonsterModelManager.GetInstance().GetEnemyBeanList();

        foreach (EnemyBean bean in enemyBeanList) {
            // Squared distances avoid a square root: Radius 1.5 compares against 2.25. Enemies
            // must be strictly inside, while the player checks below also count the boundary.
            if (Vector3d.SqrMagnitude(new Vector3d(Holder.transform.position) - bean.Position) < Radius * Radius){
                SendDamageToEnemy(bean);
            }
        }
    }

    private void SendSkillExecute_SOLO() {
        Dictionary<string, PlayerController> playerControllerDictionary = UserDataManager.GetInstance().GetControllerDictionary();

        foreach (KeyValuePair<string, PlayerController> pair in playerControllerDictionary) {
            if (Vector3.SqrMagnitude(Holder.transform.position - pair.Value.gameObject.transform.position) <= Radius * Radius) {
                pair.Value.LaunchFriendlyFireSkill();
            }
        }
    }

    private void SendSkillExecute_MULTI() {
        Dictionary<string,MultiPlayerController> playerControllerDictionary = UserDataManager.GetInstance().GetMultiControllerDictionary();

        foreach (KeyValuePair<string,MultiPlayerController> pair in playerControllerDictionary) {
            if (Vector3.SqrMagnitude(Holder.transform.position - pair.Value.gameObject.transform.position) <= Radius * Radius) {
                pair.Value.LaunchFriendlyFireSkill();
            }
        }
    }

    private void SendSkillExecute_NTMULTI() {
        Dictionary<string,NetworkMultiPlayerController> playerControllerDictionary = UserDataManager.GetInstance().GetNtMultiControllerDictionary();

        foreach (KeyValuePair<string, NetworkMultiPlayerController> pair in playerControllerDictionary) {
            if (Vector3.SqrMagnitude(Holder.transform.position - pair.Value.gameObject.transform.position) <= Radius * Radius) {
                pair.Value.LaunchFriendlyFireSkill();
            }
        }
    }

    private void SendSkillExecution() {
        // Photon play is checked first, so it wins if both connectors report multiplay.
        if (Toolbox.PhotonConnector.IsMultiplay) {
            SendSkillExecute_NTMULTI();
        } else if (Toolbox.BlueToothConnector.IsMultiplay) {
            SendSkillExecute_MULTI();
        } else {
            SendSkillExecute_SOLO();
        }
    }

    protected override void OnLaunchSkill()
    {
        explosionFX.transform.position = Holder.transform.position;
        explosionFX.GetComponent<ParticleSystem>().Play(true);
        timer = 0.0f;
    }

    protected override void OnUpdate()
    {
        timer += Time.deltaTime;

        // With the default 0.2s, this fires on the first update at or past 0.2s after launch, and
        // measures distances from the holder's position at that moment.
        if (timer >= TimeBeforeFinish){
            SendDamageToEnemies();
            SendSkillExecution();
            IsFinished = true;
        }
    }

    protected override void OnStopSkill()
    {

    }
}
