/*
 * Rescales the particle systems and Animation-bearing objects under this object at runtime.
 * Setting Scale re-collects those components and multiplies them by the ratio of the new scale to
 * the last applied one. Because of the ratio, repeated changes do not compound from the original
 * size. A value set before Start has run is stored and applied on the next Update.
 */
using UnityEngine;

/// <summary>
/// パーティクルのサイズを変更する
/// </summary>
[AddComponentMenu("GARBEZA/ParticleScaler")]
public class GarbezaParticleScaler : MonoBehaviour 
{
    public float Scale
    {
        get { return scale; }
        set
        {
            // Components are collected again so that children added since Start are scaled too.
            GetCurrentParticle();
            SetParticleScale(value);
        }
    }

    private bool init = false;
    private bool delayedUpdate = false;
    private float delayedScale = 1f;
    private Animation[] m_animations;
    private ParticleSystem[] m_particleSystems;
    [SerializeField]
    private float scale = 1f;

    private void Start()
    {
        GetCurrentParticle();
        init = true;
    }

    private void Update()
    {
        if (delayedUpdate)
        {
            delayedUpdate = false;
            SetParticleScale(delayedScale);
        }
    }

    public void GetCurrentParticle()
    {
        m_particleSystems = null;
        m_animations = null;

        m_particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>();
        m_animations = gameObject.GetComponentsInChildren<Animation>();
    }

    public void SetParticleScale(float scaleValue)
    {
        // Before Start, only the latest requested value is kept. Update applies it once init is
        // true.
        if (!init)
        {
            delayedUpdate = true;
            delayedScale = scaleValue;
            return;
        }

        if (m_particleSystems == null && m_animations == null)
        {
            return;
        }

        // The 0.01 floor keeps scale above zero, so the next call's division by scale stays
        // finite.
        if (scaleValue < 0.01f)
        {
            scaleValue = 0.01f;
        }

        // For example, going from scale 1 to 2 gives a ratio of 2; then setting 0.5 gives 0.5/2 =
        // 0.25, which lands back at half the original size.
        float convScale = scaleValue / scale;

        if (m_particleSystems != null)
        {
            foreach (ParticleSystem particleSys in m_particleSystems)
            {
                if (particleSys == null)
                {
                    continue;
                }

                // The buffer is sized to the live particle count, so only particles that exist now
                // are rescaled. Particles emitted later use the scaled start size and speed.
                ParticleSystem.Particle[] particles = new ParticleSystem.Particle[particleSys.particleCount];

                particleSys.GetParticles(particles);

                for (int i = 0; i < particles.Length; ++i)
                {
                    particles[i].position *= convScale;
                    particles[i].velocity *= convScale;
                    particles[i].size *= convScale;
                }

                particleSys.SetParticles(particles, particleSys.particleCount);

                particleSys.startSpeed *= convScale;
                particleSys.startSize *= convScale;
                particleSys.transform.localScale *= convScale;
                particleSys.transform.localPosition *= convScale;
            }
        }

        if (m_animations != null)
        {
            foreach (Animation anim in m_animations)
            {
                GameObject obj = anim.gameObject;

                if (obj == null)
                {
                    continue;
                }

                // The offset from this object is multiplied, which moves animated objects toward
                // or away from this object.
                obj.transform.position = transform.position + (obj.transform.position - transform.position) * convScale;
                obj.transform.localScale *= convScale;
            }
        }

        // Storing the applied value is what makes the next call's ratio relative to the current
        // size.
        scale = scaleValue;
    }
}
