/*
 * Decides what each CollectableGroup under this object shows. In bonus mode every group is shown.
 * Otherwise opponent spawn points get a tower, one random group may get a power-up, and the rest
 * are shown or hidden by a coin flip.
 */
using System;
using UnityEngine;

public class CollectableManager : SingletonBehaviour<CollectableManager> {
  public enum PowerUpType { DoublePoints, BonusLevel, Life, Immortality, CollectAll, Tower, None }

  public bool IsInit = false;
  public CollectableGroup[] collectableGroups = null;

  private int NumberOfLines = 3;

  void Init() {
    if (!IsInit) {
      NumberOfLines = GetComponent<CollectableGenerator>().NumberOfLines;
      collectableGroups = new CollectableGroup[transform.GetChildCount()];
      for (int i = 0; i < transform.GetChildCount(); ++i) {
        collectableGroups[i] = transform.GetChild(i).GetComponent<CollectableGroup>();
      }
      IsInit = true;
    }
  }

  // Use this for initialization
  void Awake() {
    Init();
  }

  void Start () {
	}
	
  void Update () {
	}

  public void SetCollectable(bool alwaysVisible, bool spawnOpponent, 
                             PowerUpType powerUp = PowerUpType.None) {
    if (alwaysVisible) {
      GetComponent<CollectableGenerator>().GenerateBonusLevel();
      Init();
    }

    // The counter drops by one per ordinary group and rises by one per opponent group, so each
    // opponent group before the target pushes the power-up one group later; with no power-up it
    // starts at -1 and the powerUp check keeps it from matching.
    int luckyGroupIndex = -1;
    if (powerUp != PowerUpType.None) {
      luckyGroupIndex = WorldManager.Random.Next(0, collectableGroups.Length);
    }
    
    foreach (CollectableGroup d in collectableGroups) {
      if (alwaysVisible) {
        d.Show();
      }
      else {
        if (spawnOpponent && d.OpponentSpawnPoint) {
          d.Show(PowerUpType.Tower);
          luckyGroupIndex++;
        }
        else {
          if (powerUp != PowerUpType.None && luckyGroupIndex == 0) {
            d.Show(powerUp);
          }
          else if (WorldManager.Random.NextDouble() > 0.5) {
            d.Show();
          }
          else {
            d.Hide();
          }
          luckyGroupIndex--;
        }
      }
    }
  }
}
