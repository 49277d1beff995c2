/*
 * Each time this pooled particle is enabled, it schedules its own return to the pool after
 * DespawnDelay seconds.
 */
using UnityEngine;

public class DespawnParticle : MonoBehaviour
{
    public float DespawnDelay = 1.5f;
    private void OnEnable()
    {
        Invoke("Despawn", DespawnDelay);
    }

    private void Despawn()
    {
        ParticlePool.instance.CoolParticleRing(gameObject);
    }
}
