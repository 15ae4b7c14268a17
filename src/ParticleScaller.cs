/*
 * Multiplies start size and start speed of this object's and its children's particle systems by
 * scale, once, in Start.
 */
using UnityEngine;

public class ParticleScaller : MonoBehaviour 
{
    public float scale = 1f;
    ParticleSystem[] ps_;

	void Start () 
    {
        ps_ = gameObject.GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem s in ps_)
        {
            s.startSize *= scale;
            s.startSpeed *= scale;
        }
	}
}
