/*
 * Fires a timed series of laser effects from a skill holder, and each laser deals damage once.
 * OnInit builds LaserInstanceToCreate hidden effect objects and gathers all their line-renderer
 * controllers into one list. OnLaunchSkill rewinds the index and primes the timer. OnUpdate then
 * launches one laser per TimeBetweenLaser and sets IsFinished on the update that sends the last
 * one. Each launch moves, resets, shows and plays its effect, calls the subclass's
 * SendDamageToEnemies, and schedules deactivation after DeactivateTimer.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class AFriendlyFireSkillLaser : AFriendlyFireSkill {

    public float LaserWidth = 0.5f;
    public float DeactivateTimer = 1.0f;

    public int LaserInstanceToCreate = 1;
    public float TimeBetweenLaser = 0.2f;

    public float RadiusPositionOffset = 0.8f;
    protected string FXName = string.Empty;

    /// <summary>
    /// Index of the next laser to launch; GetPosition also reads it to decide whether to add a
    /// random offset.
    /// </summary>
    private int currentLaserIndex = 0;
    private float timer;

    /// <summary>
    /// Indexed by launch order, while lineControllers mixes the controllers of every instance in
    /// one list.
    /// </summary>
    private List<GameObject> laserFXList = new List<GameObject>();
    private List<LineRendererController> lineControllers = new List<LineRendererController>();

    protected abstract void SendDamageToEnemies();

    protected virtual void CreateLaserInstance()
    {
        GameObject laserFX = Toolbox.ObjectManager.CreateObject(FXName) as GameObject;

        if (laserFX == null) { IsValid = false; return; }

        laserFX.transform.parent = Holder.transform.parent;
        laserFX.transform.position = GetPosition();
        laserFX.transform.rotation = Quaternion.identity;

        laserFX.gameObject.name += " " + Holder.gameObject.name;

        // LaunchLaser calls LaunchAutoDeactivate on this component, so every instance must carry
        // one.
        if (laserFX.gameObject.GetComponent<AutoDeactivate>() == null)
        {
            laserFX.gameObject.AddComponent<AutoDeactivate>();
        }

        LineRendererController originalConfigAsset = Resources.Load<LineRendererController>("Prefabs/Effect/EffectPrefabs/LineRendererConfig");

        LineRenderer[] lines = laserFX.GetComponentsInChildren<LineRenderer>();
        foreach (LineRenderer line in lines)
        {
            LineRendererController controller = null;

            controller = line.GetComponent<LineRendererController>();

            if (controller == null)
            {
                controller = line.gameObject.AddComponent<LineRendererController>();
            }

            // These settings are copied from the loaded config asset onto each line and replace
            // whatever the prefab held.
            controller.WidthValue = originalConfigAsset.WidthValue;
            controller.WidthAnimTime = originalConfigAsset.WidthAnimTime;
            controller.Destination = originalConfigAsset.Destination;
            controller.LengthAnimTime = originalConfigAsset.LengthAnimTime;
            controller.LengthCurve = originalConfigAsset.LengthCurve;
            controller.WidthCurve = originalConfigAsset.WidthCurve;

            lineControllers.Add(controller);
        }

        laserFX.SetActive(false);

        laserFXList.Add(laserFX);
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
        Vector3 startPosition = Holder.transform.position + Vector3.up * Height;

        // The first laser starts straight above the holder. Later ones get a random horizontal
        // offset within RadiusPositionOffset, because y is zeroed after the unit-sphere sample.
        Vector3 offset = currentLaserIndex == 0 ? Vector3.zero : Random.insideUnitSphere * RadiusPositionOffset;
        offset.y = 0f;

        startPosition += offset;

        return startPosition;
    }

    protected virtual void LaunchLaser(int laserIndex)
    {
        GameObject laserFX = laserFXList[laserIndex];

        laserFX.transform.position = GetPosition();        

        // Resets the controllers of all instances, not only the one being launched.
        foreach (LineRendererController controller in lineControllers)
        {
            controller.Reset();
        }

        laserFX.SetActive(true);
        laserFX.transform.rotation = Quaternion.Euler(-90f, 180f, 0f);
        laserFX.GetComponent<ParticleSystem>().Play(true);

        SendDamageToEnemies();

        laserFX.GetComponent<AutoDeactivate>().LaunchAutoDeactivate(DeactivateTimer);
    }

    protected override void OnLaunchSkill()
    {
        currentLaserIndex = 0;
        // Starting the timer at TimeBetweenLaser makes the first laser fire on the next update:
        // with 3 lasers and 0.2s, they go out at about 0, 0.2 and 0.4s.
        timer = TimeBetweenLaser;
    }

    protected override void OnUpdate()
    {
        timer += Time.deltaTime;

        if (timer >= TimeBetweenLaser && currentLaserIndex < LaserInstanceToCreate)
        {
            timer = 0.0f;
            LaunchLaser(currentLaserIndex);
            ++currentLaserIndex;
        }

        if (currentLaserIndex >= LaserInstanceToCreate)
        {
            IsFinished = true;
        }
    }

    protected override void OnStopSkill()
    {

    }
}
