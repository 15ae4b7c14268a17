/*
 * Scrolls the renderer's main texture offset each frame by OffsetSpeed per second, so the speed
 * does not depend on frame rate.
 */
using UnityEngine;

public class MaterialAnimator : MonoBehaviour
{
    public Material TargetMaterial;

    public Vector2 OffsetSpeed = new Vector2();

    void Awake()
    {
        this.TargetMaterial = this.GetComponent<Renderer>().material;
    }

    void Update()
    {
        this.TargetMaterial.mainTextureOffset += this.OffsetSpeed * Time.deltaTime;
    }
}
