/*
 * Fires a timed series of pooled laser effects from the holder's launch point and damages the
 * enemies each shot reaches. OnInit, run from AFireSkill.Init, builds LaserInstanceToCreate
 * inactive effect objects once. OnLaunchSkill rewinds the shot index and primes the timer.
 * OnUpdate then fires one instance every TimeBetweenLaser seconds and sets IsFinished after the
 * last one. Each shot moves its instance to launchPosition (plus a random sideways offset after
 * the first), restarts line renderers and particles, records CurrentLaserTransform and calls the
 * subclass's SendDamageToEnemies, which passes each hit enemy to SendDamageToEnemy. launchPosition
 * stays Vector3.zero until SetLaunchPositionAndRotation runs.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ASpecialSkillLaser : AFireSkill
{
    #region PUBLIC VARIABLES
    /// <summary>
    /// The laser width
    /// </summary>
    public float LaserWidth
    {
        get
        {
            return laserWidth;
        }
        set
        {
            laserWidth = value;
        }
    }
    /// <summary>
    /// Seconds handed to AutoDeactivate.LaunchAutoDeactivate after each shot.
    /// </summary>
    public float DeactivateTimer = 1.0f;
    /// <summary>
    /// Sets both the pool size and the number of shots per launch, so a subclass must change it in
    /// its OnInit before calling base.OnInit.
    /// </summary>
    public int LaserInstanceToCreate = 3;
    public float TimeBetweenLaser = 0.2f;
    public float RadiusPositionOffset = 0.5f;
    #endregion  // PUBLIC VARIABLES

    #region PROTECTED VARIABLES

    protected Transform CurrentLaserTransform { get { return currentLaserTransform; } set { currentLaserTransform = value; } }
    /// <summary>
    /// Name passed to Toolbox.ObjectManager.CreateObject; subclasses set it before base.OnInit
    /// builds the pool.
    /// </summary>
    protected string FXName = string.Empty;
    protected float LineRendererWidth { get { return lineRendererWidth; } set { lineRendererWidth = value; } }
    #endregion  // PROTECTED VARIABLES

    #region PRIVATE VARIABLES

    private float laserWidth = 0.75f;
    /// <summary>
    /// Index of the next instance to fire. At 0, GetPosition returns the launch point with no
    /// offset.
    /// </summary>
    private int currentLaserIndex = 0;
    private float timer = 0;
    private Transform currentLaserTransform = null;
    private List<GameObject> laserFXList = new List<GameObject>();
    private List<LineRendererController> lineControllers = new List<LineRendererController>();
    /// <summary>
    /// A negative value means each line renderer takes its width from the loaded config asset. Zero
    /// or more overrides that width.
    /// </summary>
    private float lineRendererWidth = -1;
    #endregion  // PRIVATE VARIABLES

    #region PROTECTED FUNCTIONS

    /// <summary>
    /// The main function for sending the damage to all enemies that touches
    /// the laser effect
    /// </summary>
    protected abstract void SendDamageToEnemies();

    /// <summary>
    /// Creates the laser instance that will be active in the game
    /// </summary>
    protected virtual void CreateLaserInstance()
    {
        // If creation fails, IsValid becomes false, so every later LaunchSkill returns 0. The
        // remaining OnInit loop iterations still try to create their instances.
        GameObject createdGameObject = Toolbox.ObjectManager.CreateObject(FXName) as GameObject;

        if (createdGameObject == null)
        {
            Debug.Log("Object " + FXName + " not found!");
            IsValid = false;
            return;
        }
        // The instance is parented to the holder's parent, not to the holder, so once placed it
        // does not follow the holder's later movement.
        createdGameObject.transform.parent = Holder.transform.parent;
        createdGameObject.transform.position = GetPosition();
        createdGameObject.transform.rotation = Quaternion.identity;
        createdGameObject.gameObject.name += " " + Holder.gameObject.name;

        // LaunchLaser calls AutoDeactivate with no null check, so the component is added here when
        // the prefab lacks it.
        if (createdGameObject.gameObject.GetComponent<AutoDeactivate>() == null)
        {
            createdGameObject.gameObject.AddComponent<AutoDeactivate>();
        }

        // The shared config asset supplies the animation settings copied onto every controller. It
        // is loaded again for each instance.
        LineRendererController config = Resources.Load<LineRendererController>("Prefabs/Effect/EffectPrefabs/LineRendererConfig");

        foreach (LineRenderer l in createdGameObject.GetComponentsInChildren<LineRenderer>())
        {
            LineRendererController con = null;
            con = l.GetComponent<LineRendererController>();
            if (con == null)
            {
                con = l.gameObject.AddComponent<LineRendererController>();
            }

            // Example: with LineRendererWidth at 4.0 every controller gets width 4. With the
            // default -1 it gets config.WidthValue.
            if (LineRendererWidth >= 0)
            {
                con.WidthValue = LineRendererWidth;
            }
            else
            {
                con.WidthValue = config.WidthValue;
            }

            con.WidthAnimTime = config.WidthAnimTime;
            con.Destination = config.Destination;
            con.LengthAnimTime = config.LengthAnimTime;
            con.LengthCurve = config.LengthCurve;
            con.WidthCurve = config.WidthCurve;
            lineControllers.Add(con);
        }

        // Pooled instances stay inactive until LaunchLaser enables them.
        createdGameObject.SetActive(false);

        laserFXList.Add(createdGameObject);
    }

    protected override void OnInit()
    {
        for (int i = 0; i < LaserInstanceToCreate; ++i)
        {
            CreateLaserInstance();
        }
    }

    private Vector3 GetPosition()
    {
        Vector3 additional;
        // Indices are drawn separately for x and z, and Random.Range excludes the upper bound (0
        // to 11). Each axis therefore gets ±0.25 to ±0.5 and is never zero. Example: draws 3 and
        // 10 give x = 0.3 and z = -0.5. y stays 0.
        float[] offsets = { -0.25f, 0.25f, -0.3f, 0.3f, -0.35f, 0.35f, -0.4f, 0.4f, -0.45f, 0.45f, -0.5f, 0.5f };
        if (currentLaserIndex == 0)
        {
            additional = Vector3.zero;
        }
        else
        {
            additional.x = offsets[Random.Range(0, offsets.Length)];
            additional.y = 0;
            additional.z = offsets[Random.Range(0, offsets.Length)];
        }
        return launchPosition + additional;
    }

    private Quaternion GetRotation()
    {
        return launchRotation;
    }

    protected virtual void LaunchLaser(int laserIndex)
    {
        GameObject inst = laserFXList[laserIndex];
        inst.transform.position = GetPosition();
        inst.transform.rotation = GetRotation();
        // This loop resets every controller collected from all pooled instances, not only the ones
        // belonging to inst.
        foreach (LineRendererController con in lineControllers)
        {
            con.Reset();
        }
        inst.SetActive(true);
        inst.GetComponent<ParticleSystem>().Play(true);
        // Set before SendDamageToEnemies because subclasses read the current shot's position from
        // it.
        CurrentLaserTransform = inst.transform;
        SendDamageToEnemies();
        inst.GetComponent<AutoDeactivate>().LaunchAutoDeactivate(DeactivateTimer);
    }

    protected override void OnLaunchSkill()
    {
        currentLaserIndex = 0;
        // Starting the timer at TimeBetweenLaser makes the first OnUpdate fire at once. Example:
        // 0.2 s spacing and 3 instances give shots at about 0, 0.2 and 0.4 s. Because the timer
        // resets to 0, any frame overshoot is dropped.
        timer = TimeBetweenLaser;
    }

    protected override void OnUpdate()
    {
        timer += Time.deltaTime;
        if (timer >= TimeBetweenLaser && currentLaserIndex < LaserInstanceToCreate)
        {
            timer = 0;
            LaunchLaser(currentLaserIndex);
            currentLaserIndex++;
        }

        // If LaserInstanceToCreate is 0, the first update marks the skill finished without firing.
        if (currentLaserIndex >= LaserInstanceToCreate)
        {
            IsFinished = true;
        }
    }

    /// <summary>
    /// Stopping does not hide shots that are already live; they are left to their AutoDeactivate
    /// timers.
    /// </summary>
    protected override void OnStopSkill()
    {

    }

    /// <summary>
    /// Damage is CalcPlayerDamage for the holder's character (looked up by Holder.name) against the
    /// enemy's monster data, multiplied by DamageFactor. It is delivered as a "Damage" message to
    /// the enemy body. A null enemy or a missing model bean deals nothing.
    /// </summary>
    protected override void SendDamageToEnemy(EnemyBean eBean)
    {
        if (eBean == null)
        {
            return;
        }

        EnemyModelBean monBean = MonsterModelManager.GetInstance().GetEnemyModelBean(eBean.ModelName);
        if (monBean == null)
        {
            return;
        }

        CharacterModelBean charaBean = UserModelManager.GetInstance().GetCharacterModelBean(Holder.name);

        float damage = DamageManager.GetInstance().CalcPlayerDamage(charaBean.CharacterData, monBean.MonsterData, false);
        damage *= DamageFactor;
        Debug.Log("Damagefacter" + DamageFactor);
        Debug.Log("Damage" + damage);
        monBean.Body.SendMessage("Damage", damage);
    }
    #endregion  // PROTECTED FUNCTIONS
}
