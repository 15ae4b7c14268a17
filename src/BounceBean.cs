/// <summary>
/// Bounce data: intersection and refraction vectors, the target hit, and direction.
/// </summary>
public interface BounceBean
{
	UnityEngine.Vector3d Intersection { get; set; }
	UnityEngine.Vector3d Refraction { get; set; }
	BounceTarget BounceTarget { get; set; }
	IntersectionDirection Direction { get; set; }

}
