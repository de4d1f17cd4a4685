/*
 * Reacts to hard collisions of the object it sits on: it pushes nearby particles of a scene-wide
 * smoke system away from it and spawns a short-lived dust burst at the contact point. It also
 * plays a one-shot move sound when called from outside. The smoke system is looked up by object
 * name once in Start; if it is not found, the push is skipped and only the dust burst runs.
 */
using UnityEngine;

public class BoxImpact : MonoBehaviour
{
    [Header("Настройки эффекта")]
    public float impactForce = 5.0f;
    public float impactRadius = 3.5f;

    public ParticleSystem impactDustPrefab;

    [Header("Настройки звука перемещения")]
    public AudioClip moveSound;

    /// <summary>
    /// Set in Start and left null when the named smoke object is missing, which makes PushMainSmoke
    /// do nothing.
    /// </summary>
    private ParticleSystem mainSmoke;

    void Start()
    {
        GameObject smokeObj = GameObject.Find("DustStorm");
        if (smokeObj != null)
        {
            mainSmoke = smokeObj.GetComponent<ParticleSystem>();
        }
    }

    public void PlayMoveSound()
    {
        AudioSource source = GetComponent<AudioSource>();
        if (source != null && moveSound != null)
        {
            source.PlayOneShot(moveSound, 1f);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Only impacts with a relative speed above 2 units per second trigger effects, so gentle
        // contacts stay silent.
        if (collision.relativeVelocity.magnitude > 2f)
        {
            PushMainSmoke();

            if (impactDustPrefab != null)
            {
                Vector3 contactPoint = collision.contacts[0].point;
                ParticleSystem fx = Instantiate(impactDustPrefab, contactPoint, Quaternion.identity);
                // The lifetime covers the emission duration plus the longest particle life, so the
                // last particles fade before the object is removed.
                Destroy(fx.gameObject, fx.main.duration + fx.main.startLifetime.constantMax);
            }
        }
    }

    void PushMainSmoke()
    {
        if (mainSmoke == null) return;

        var main = mainSmoke.main;
        int maxPart = main.maxParticles;
        // The buffer is sized to the system's capacity so GetParticles can return every live
        // particle; only the first count entries are edited and written back.
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[maxPart];
        int count = mainSmoke.GetParticles(particles);

        Vector3 boxPos = transform.position;

        for (int i = 0; i < count; i++)
        {
            // Local-space particles are converted to world space so the distance to the box is
            // measured in one space.
            Vector3 pPos = (main.simulationSpace == ParticleSystemSimulationSpace.Local) 
                ? mainSmoke.transform.TransformPoint(particles[i].position) 
                : particles[i].position;

            float distance = Vector3.Distance(boxPos, pPos);

            if (distance < impactRadius)
            {
                Vector3 forceDir = (pPos - boxPos).normalized;
                // The upward part is set to 0.1 after normalizing, so the push is mostly sideways
                // with a slight lift.
                forceDir.y = 0.1f;

                // Linear falloff: with impactRadius 3.5 and a particle 1.75 away, strength is 0.5,
                // so at impactForce 5 the added velocity is 2.5 times the direction; at the radius
                // edge it drops to zero.
                float strength = 1.0f - (distance / impactRadius);
                particles[i].velocity += forceDir * impactForce * strength;
            }
        }

        mainSmoke.SetParticles(particles, count);
    }
}
