/// <summary>
/// Which rigidbody values to serialize: velocity only, angular velocity only, or all.
/// </summary>
public enum OnSerializeRigidBody
{
	OnlyVelocity,
	OnlyAngularVelocity,
	All
}
