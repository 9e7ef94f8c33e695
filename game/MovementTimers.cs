/*
 * Serializable container for movement timing settings, currently only the roll time.
 */
using UnityEngine;


[System.Serializable]
public class MovementTimers
{
    public float RollTime    = 0.3f;
}
