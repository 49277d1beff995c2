using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out the hit rings, making a new one from the prefab when none is idle.
/// </summary>
public class ParticlePool : MonoBehaviour
{
    public static ParticlePool instance;

    public GameObject ringPrefab;

    readonly List<GameObject> idleRings = new List<GameObject>();

    void Awake()
    {
        instance = this;
    }

    public GameObject GetNewRing()
    {
        if (idleRings.Count == 0)
        {
            return Instantiate(ringPrefab);
        }
        GameObject ring = idleRings[idleRings.Count - 1];
        idleRings.RemoveAt(idleRings.Count - 1);
        return ring;
    }

    public void CoolParticleRing(GameObject ring)
    {
        ring.SetActive(false);
        idleRings.Add(ring);
    }
}
