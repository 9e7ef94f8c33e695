/*
 * Manages one row of collectables built from this object's children. Awake collects each child's
 * Collectable into an array. CollectableManager then calls Show, Show with a power-up, or Hide on
 * the group. Show turns every item on with staggered idle animations, the power-up variant hides
 * every item and places a power-up at one random item, and Hide turns all items off.
 */
using System;
using UnityEngine;

public class CollectableGroup : MonoBehaviour {
  public enum GroupPosition { Enter, Exit, Middle }
  public int LineId = 0;
  public int Size = 0;
  public Collectable[] collectable = null;
  public GroupPosition trackPosition = GroupPosition.Middle;
  public bool IsInit = false;
  public bool OpponentSpawnPoint = false;

  /// <summary>
  /// Runs once; the array has one slot per child, in child order.
  /// </summary>
  void Init() {
    if (!IsInit) {
      Size = transform.GetChildCount();
      collectable = new Collectable[transform.childCount];
      for (int i = 0; i < transform.childCount; ++i) {
        collectable[i] = transform.GetChild(i).GetComponent<Collectable>();
      }
      IsInit = true;
    }
  }

  // Use this for initialization
  void Awake () {
    Init();
  }
	
  void Start () {
  }
	
  void Update () {
	}

  public void Show() {
    AnimationState state = collectable[0].idleAnimation;
    // Each item starts its idle clip 10% of the first item's length later than the one before, so
    // a 2-second clip gives start times 0, 0.2, 0.4 and so on, and the count wraps to 0 once it
    // passes the length. Needs at least one item.
    float offset = state.length * 0.1f;

    float startIndex = 0f;
    foreach (Collectable d in collectable) {
      d.gameObject.SetActiveRecursively(true);
      d.idleAnimation.time = startIndex;
      startIndex += offset;
      if (startIndex > collectable[0].idleAnimation.length) {
        startIndex = 0f;
      }
    }
  }

  public void Show(CollectableManager.PowerUpType powerUp) {
    // The roll from 0 to Length-1 is counted down once per item, so the item reached at 0 gets the
    // power-up; with 5 items and a roll of 2, the third item is used.
    int luckyItemIndex = WorldManager.Random.Next(0, collectable.Length);

    foreach (Collectable d in collectable) {
      if (luckyItemIndex == 0) {
        Vector3 pos = d.transform.position;
        GameObject powerUpObject = null;
        if (powerUp == CollectableManager.PowerUpType.BonusLevel) {
          powerUpObject = Instantiate(WorldManager.Instance.PowerUpManager.PrefabPowerUpBonus, pos,
                                      Quaternion.identity)
                         as GameObject;
        }
        else if (powerUp == CollectableManager.PowerUpType.Life) {
          powerUpObject = Instantiate(WorldManager.Instance.PowerUpManager.PrefabPowerUpLife, pos,
                                      Quaternion.identity)
                         as GameObject;
        }
        else if (powerUp == CollectableManager.PowerUpType.CollectAll) {
          powerUpObject = Instantiate(WorldManager.Instance.PowerUpManager.PrefabCollectAll, pos,
                                      Quaternion.identity)
                         as GameObject;
        }
        else if (powerUp == CollectableManager.PowerUpType.DoublePoints) {
          powerUpObject = Instantiate(WorldManager.Instance.PowerUpManager.PrefabDoublePoints, pos,
                                      Quaternion.identity)
                         as GameObject;
        }
        else if (powerUp == CollectableManager.PowerUpType.Tower) {
          powerUpObject = Instantiate(WorldManager.Instance.PowerUpManager.PrefabTower, pos,
                                      Quaternion.identity)
                         as GameObject;
        }

        // Immortality and None match no branch and create nothing; a created object is placed
        // under the item's parent, and the item itself is hidden like every other.
        if (powerUpObject != null) {
          powerUpObject.transform.parent = d.transform.parent;
        }
      }
      d.gameObject.SetActiveRecursively(false);
      luckyItemIndex--;
    }
  }

  public void Hide() {
    foreach (Collectable d in collectable) {
      d.gameObject.SetActiveRecursively(false);
    }
  }
}
