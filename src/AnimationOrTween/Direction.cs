using UnityEngine;

namespace AnimationOrTween { 
/// <summary>
/// Value indicating which direction the tween is playing.
/// Should the tweening group go have two values: reverse, and forward, then.
/// </summary>

public enum Direction
{
	/// <summary>
	/// Toggle is 0 between the two signed directions, so negating a value flips Reverse and Forward
	/// and leaves Toggle unchanged.
	/// </summary>
	Reverse = -1,
	Toggle  =  0,
	Forward =  1,
}

}// namespace AnimationOrTween
