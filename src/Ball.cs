/*
 * On trigger contact, a collider whose name lacks "border" shakes and ends the game while a border
 * scores one point; either way a pooled ring marks the spot and the ball goes back to its pool.
 */
using UnityEngine;

public class Ball : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.name.Contains("border"))
        {
            GamePlay.instance.gameObject.GetComponent<ShakeObject>().StartShake();

            GamePlay.instance.OnGameOver();
        }
        else
        {
            GamePlay.instance.OnScoreUpdated(1);
        }

        GameObject ring = ParticlePool.instance.GetNewRing();
        ring.SetActive(true);
        ring.transform.localPosition = transform.localPosition;
        gameObject.SetActive(false);

        FirePool.instance.CoolPreviousBall(gameObject);
    }
}
