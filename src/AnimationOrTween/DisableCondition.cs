using UnityEngine;

namespace AnimationOrTween { 
/// <summary>
/// Defines what happens when the object gets disabled.
/// </summary>

public enum DisableCondition
{
/// <summary>
/// Signs match Direction, Reverse -1 and Forward 1, so the value can be compared with a play
/// direction.
/// </summary>
DisableAfterReverse = -1,   // Only disables the component if tweening in a reverse direction
DoNotDisable        =  0,   // Do not disable the object
DisableAfterForward =  1,   // Only disables the component if tweening in a forward direction
}

}// namespace AnimationOrTween
