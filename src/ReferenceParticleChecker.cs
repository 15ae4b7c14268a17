/*
 * Looks up the listed child paths once in Start. Each frame, every direct child of the found
 * objects that lacks a ParticleScaller gets one set to scale, and its local scale is set uniformly
 * to scale. Children that already have the component are skipped, so each child is scaled once.
 */
using UnityEngine;

public class ReferenceParticleChecker : MonoBehaviour 
{
    public string[] check_objects_ = new string []{
        "_BillY_/MagicEffect01",
        "_BillY_/MagicEffect02",
        "_BillY_/MagicGround01",
        "GroundEffect01",
        "HitEffect01",
        "HitEffect02",
    };
    public float scale = 1f;
    Transform[] eff_trans_;

	void Start () 
    {
        eff_trans_ = new Transform[check_objects_.Length];

        for (int i = 0; i < check_objects_.Length; i++)
        {
            // Paths are slash-separated and relative to this transform. A path not found stays
            // null and is skipped in every frame, even if the object appears later.
            eff_trans_[i] = this.transform.FindChild(check_objects_[i]);
        }
	}
	
	void Update () 
    {
        for (int i = 0; i < check_objects_.Length; i++)
        {
            if (eff_trans_[i] != null)
            {
                for (int k = 0; k < eff_trans_[i].childCount; k++)
                {
                    Transform t = eff_trans_[i].GetChild(k);
                    ParticleScaller ps = t.GetComponent<ParticleScaller>();
                    if (ps == null)
                    {
                        ParticleScaller c = t.gameObject.AddComponent<ParticleScaller>();
                        c.scale = scale;
                        t.localScale = new Vector3(scale, scale, scale);
                    }
                }
            }
        }
	}
}
