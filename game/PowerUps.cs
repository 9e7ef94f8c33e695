/*
 * Holds power-up settings that can be edited in the inspector: one general probability, one value
 * per power-up kind, one prefab per kind and a tower-spawn flag, with no behaviour of its own.
 */
using System;
using UnityEngine;

[Serializable]
public class PowerUps
{
	public float Probability = 0.1f;
	public float LifeSpawnProbability = 0.25f;
	public float BonusLevelSpawnProbability = 0.5f;
    public float DoublePointsSpawnProbability = 0.75f;
    public float CollectAllSpawnProbability = 1f;
    public float TowerSpawnProbability = 0.5f;
    public GameObject PrefabPowerUpLife;
	public GameObject PrefabPowerUpBonus;
    public GameObject PrefabCollectAll;
    public GameObject PrefabDoublePoints;
    public GameObject PrefabTower;
    public bool IsTowerSpawn = false;
}
