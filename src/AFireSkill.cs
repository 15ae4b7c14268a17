using UnityEngine;

/// <summary>
/// Base for skills that run over several frames: Init once, LaunchSkill at most once per turn,
/// Update every frame until IsFinished, then OnStopSkill.
/// </summary>
public abstract class AFireSkill
{
    #region PROTECTED VARIABLES

    protected bool IsValid = true;
    #endregion  // PROTECTED VARIABLES

    #region PROTECTED VARIABLES

    protected GameObject Holder = null;
    #endregion  // PROTECTED VARIABLES

    #region PRIVATE VARIABLES

    private bool IsSkillRunning = false;
    /// <summary>
    /// Friendly damage is kept in its own factor; the laser damage shown here multiplies only by
    /// DamageFactor.
    /// </summary>
    protected float DamageFactor = 1;
    protected float FriendshipDamageFactor = 1;
    #endregion  // PRIVATE VARIABLES

    #region ABSTRACT FUNCTIONS

    /// <summary>
    /// The function to assign what happens when the skill
    /// is initialized
    /// </summary>
    protected abstract void OnInit();
    /// <summary>
    /// The function to assign what happens when the skill
    /// is activated
    /// </summary>
    protected abstract void OnLaunchSkill();
    /// <summary>
    /// The function to assign what happens when the skill
    /// is for ending the skill
    /// </summary>
    protected abstract void OnStopSkill();
    /// <summary>
    /// Used to calculate damage done to the enemies when any of them is
    /// affected by the skill effects
    /// </summary>
    /// <param name="eBean">The enemy that is hit by the skill</param>
    protected abstract void SendDamageToEnemy(EnemyBean eBean);
    #endregion  // ABSTRACT FUNCTIONS

    #region PUBLIC FUNCTIONS

    protected virtual void OnUpdate()
    {

    }
    #endregion  // PUBLIC FUNCTIONS
    #region PROTECTED VARIABLES

    public float Height = 0.3f;
    protected Vector3 launchPosition = Vector3.zero;
    protected Quaternion launchRotation = Quaternion.identity;
    #endregion  // PROTECTED VARIABLES

    #region PUBLIC FUNCTIONS
    /// <summary>
    /// Returns whether the skill has finished or not
    /// </summary>
    public bool IsFinished
    {
        get;
        protected set;
    }

    public bool UsedThisTurn
    {
        get;
        protected set;
    }


    /// <summary>
    /// Initializes the skill
    /// </summary>
    /// <param name="holder">The gameobject that affects the skill (for translation, rotation, etc.)</param>
    public void Init(GameObject holder, float damageFactor, bool isFromFriendship = false)
    {
        UsedThisTurn = false;
        IsFinished = false;
        Holder = holder;
        if (isFromFriendship)
        {
            // Only one of the two factors is set per call; the other keeps its earlier value, or 1
            // by default.
            FriendshipDamageFactor = damageFactor;
        }
        else
        {
            DamageFactor = damageFactor;
            
        }
        OnInit();
    }

    public virtual void SetLaunchPositionAndRotation()
    {
        // The laser starts Height units above the holder and follows only its yaw, so pitch and
        // roll of the holder never tilt the beam.
        launchPosition = Holder.transform.position + Vector3.up * Height;
        launchRotation = Quaternion.Euler(0, Holder.transform.rotation.eulerAngles.y, 0);
    }

    /// <summary>
    /// Executes the skill
    /// </summary>
    public int LaunchSkill()
    {
        // Return codes: 0 means the skill is invalid (for example its effect failed to load), 2
        // means it was already used this turn, 1 means it launched.
        if (IsValid)
        {
            if (UsedThisTurn)
            {
                return 2;
            }
            else
            {
                UsedThisTurn = true;
                IsSkillRunning = true;
                IsFinished = false;

                OnLaunchSkill();

                return 1;
            }
        }
        return 0;
    }


    /// <summary>
    /// Stops the skill execution and doesn't execute the
    /// rest of the skill
    /// </summary>
    public void StopSkill()
    {
        OnStopSkill();
        IsSkillRunning = false;
    }

    /// <summary>
    /// Update() function
    /// </summary>
    public void Update()
    {
        // IsFinished is checked again after OnUpdate so a skill that finishes on this frame is
        // stopped on the same frame and not one frame later.
        if (IsSkillRunning)
        {
            if (!IsFinished)
            {
                OnUpdate();
            }
            if (IsFinished)
            {
                OnStopSkill();
                IsSkillRunning = false;
            }
        }
    }

    /// <summary>
    /// Must be called every turn, or LaunchSkill keeps returning 2.
    /// </summary>
    public void TurnReset()
    {
        UsedThisTurn = false;
    }

    #endregion  // PUBLIC FUNCTIONS
}
