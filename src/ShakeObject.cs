using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes its object around its resting place for a short time, frame by frame, then puts it back.
/// </summary>
public class ShakeObject : MonoBehaviour
{
    public float duration = 0.3f;

    public float magnitude = 0.2f;

    public void StartShake()
    {
        StartCoroutine(Shake());
    }

    IEnumerator Shake()
    {
        Vector3 rest = transform.localPosition;
        for (float elapsed = 0; elapsed < duration; elapsed += Time.deltaTime)
        {
            transform.localPosition = rest + new Vector3(Random.Range(-magnitude, magnitude), Random.Range(-magnitude, magnitude), 0);
            yield return null;
        }
        transform.localPosition = rest;
    }
}
