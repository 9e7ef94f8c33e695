/*
 * Tracks trigger contact for one body part. Enter and stay events are forwarded with the part's
 * name to the CharacterCollision on the root object. Each contact records the other collider's
 * name and position and restarts a short timer. FixedUpdate counts that timer down and then clears
 * IsColliding and CollsitionWith, so the flag stays true for about 0.1 seconds after the last
 * contact.
 */
using UnityEngine;

public class PartCollision : MonoBehaviour
{
    private CharacterCollision parent;

    public bool IsColliding = false;
    public Vector3 CollisionPosition = Vector3.zero;
    public string CollsitionWith;

    private float collisionTime = 0.1f; // amount of time after which isColliding turns to false
    private float _collisionTimer; // resets set collisionTime when recolliding

    void Start()
    {
        parent = transform.root.GetComponent<CharacterCollision>();
    }

    void Update()
    {
    }

    void FixedUpdate()
    {
        if (_collisionTimer > 0f)
        {
            _collisionTimer -= Time.fixedDeltaTime;
            // The timer is only restarted by CollectInfo, so steady OnTriggerStay calls keep it
            // from expiring.
            if (_collisionTimer <= 0f)
            {
                CollsitionWith = string.Empty;
                IsColliding = false;
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        parent.OnPartCollisionEnter(name, other);
        CollectInfo(other);
    }

    void OnTriggerStay(Collider other)
    {
        parent.OnPartCollisionStay(name, other);
        CollectInfo(other);
    }

    void OnTriggerExit(Collider other)
    {
        IsColliding = false;
        CollectInfo(other);
    }

    void OnCollisionEnter(Collision collision)
    {
    }

    void CollectInfo(Collider other)
    {
        IsColliding = true;
        CollsitionWith = other.name;
        CollisionPosition = other.transform.position;
        _collisionTimer = collisionTime;
    }
}
