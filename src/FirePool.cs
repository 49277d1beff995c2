using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the balls that are not in play.
/// </summary>
public class FirePool : MonoBehaviour
{
    public static FirePool instance;

    public List<GameObject> idleBalls = new List<GameObject>();

    void Awake()
    {
        instance = this;
    }

    public void CoolPreviousBall(GameObject ball)
    {
        idleBalls.Add(ball);
    }
}
