using UnityEngine;

namespace AnimationOrTween { 
/// <summary>
/// Defines what happens when an object gets enabled.
/// </summary>

public enum EnableCondition
{
	/// <summary>
	/// DoNothing is 0, the default for a fresh field.
	/// </summary>
	DoNothing,
	EnableThenPlay,
}
}// namespace AnimationOrTween
