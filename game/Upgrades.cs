/*
 * Holds serializable float settings, with defaults, named for a bonus level's timing and speed.
 */
using System;
using UnityEngine;

[Serializable]
public class Upgrades
{
    public float BonusLevel;
    public float BonusLevel_BaseTime = 15;
    public float BonusLevel_Speed = 8;
    public float BonusLevel_TimePerLevel = 2.5f;

}
