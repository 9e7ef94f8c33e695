using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the "Player" object. The parts under "Triggers" report their contacts here by part name,
/// and this object's own collider, the robot's body, reports under its own name: an obstacle sets
/// the flag of the part that touched it, until PlayerMove reads the flags and cleans them each frame,
/// and a pickup is taken once, on its first contact, whether a part or the body touched it.
/// </summary>
public class CharacterCollision : SingletonBehaviour<CharacterCollision>
{
    public bool IsCollisionEnabled = true;
    public bool SideCollisionEnabled = false;

    public bool IsFrontCollision;
    public bool IsBufforCollision;
    public bool IsCollisionOnLeft;
    public bool IsCollisionOnRight;
    public bool IsCollisionOnFrontLeft;
    public bool IsCollisionOnFrontRight;

    // Several parts touch a pickup in the same step; the ones already taken are kept here.
    private HashSet<Collider> taken = new HashSet<Collider>();

    public void OnPartCollisionEnter(string part, Collider other)
    {
        OnPartCollision(part, other);
    }

    public void OnPartCollisionStay(string part, Collider other)
    {
        OnPartCollision(part, other);
    }

    void OnTriggerEnter(Collider other)
    {
        OnPartCollision(name, other);
    }

    public void CleanCollisions()
    {
        IsFrontCollision = false;
        IsBufforCollision = false;
        IsCollisionOnLeft = false;
        IsCollisionOnRight = false;
        IsCollisionOnFrontLeft = false;
        IsCollisionOnFrontRight = false;
    }

    void OnPartCollision(string part, Collider other)
    {
        if (!IsCollisionEnabled)
            return;

        if (other.tag == "Obstacle")
        {
            switch (part)
            {
                case "Front":
                    IsFrontCollision = true;
                    break;
                case "Buffor":
                    IsBufforCollision = true;
                    break;
                case "Left":
                    IsCollisionOnLeft = true;
                    break;
                case "Right":
                    IsCollisionOnRight = true;
                    break;
                case "FrontLeft":
                    IsCollisionOnFrontLeft = true;
                    break;
                case "FrontRight":
                    IsCollisionOnFrontRight = true;
                    break;
            }
            return;
        }

        if (taken.Contains(other))
            return;

        switch (other.tag)
        {
            case "Coin":
                Hud.AddCoin();
                ScoreScript.Instance.AchivmentOnCoin();
                break;
            case "Life":
                CharacterManager.Instance.UpdateLife(false, other.transform);
                break;
            case "DoublePoints":
                CharacterManager.Instance.AddPowerUp(CollectableManager.PowerUpType.DoublePoints);
                break;
            case "BonusLevel":
                GameManager.Instance.OnBonusLevelEnter();
                ScoreScript.Instance.AchivmentOnBonusLevel();
                break;
            default:
                return;
        }
        taken.Add(other);
    }
}
