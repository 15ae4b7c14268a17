/*
 * Serialized data for one warp spot: identifiers set by its manager, a trigger radius, and effect
 * sizes it only exposes. IsInside tests a position against the trigger radius on the XZ plane and
 * ignores height.
 */
using UnityEngine;


public class WarpPoint : MonoBehaviour
{
    [SerializeField]
    private int id;
    [SerializeField]
    private int positionId;
    [SerializeField]
    private int jumpId;
    [SerializeField]
    private float radius = 0.5f;
    [SerializeField]
    private float effectRadius = 0.5f;
    [SerializeField]
    private float effectHeight = 0.5f;

    public int ID
    {
        get { return this.id; }
        set { id = value; }
    }

    public int PositionID
    {
        get { return this.positionId; }
        set { this.positionId = value; }
    }

    public int JumpID
    {
        get { return this.jumpId; }
        set { this.jumpId = value; }
    }

    public float Radius
    {
        get { return this.radius; }
    }

    public float EffectRadius
    {
        get { return this.effectRadius; }
    }

    public float EffectHeight
    {
        get { return this.effectHeight; }
    }

    // 指定の座標が内側に入った
    public bool IsInside(Vector3 pos)
    {
        var originPos2 = new Vector2(this.transform.position.x, this.transform.position.z);
        var destPos2 = new Vector2(pos.x, pos.z);

        // Squared distances avoid a square root. The test is inclusive, so with radius 0.5 a point
        // 0.3 away along x and 0.4 along z gives 0.25 ≤ 0.25 and is inside.
        var distance = Vector2.SqrMagnitude(destPos2 - originPos2);

        return distance <= this.Radius*this.Radius;
    }
}
