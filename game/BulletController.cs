/*
 * When the bullet touches any trigger, its tower hides it and restarts firing. If the other object
 * is named Player, the explosion is also moved to the bullet and played.
 */
using UnityEngine;

public class BulletController : MonoBehaviour {

    public TowerController parent;
    public ParticleSystem explosion;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnTriggerEnter(Collider other)
    {
        Debug.Log("animation restart");
        parent.RestartAnimation();
        if (other.name == "Player")
        {
            // Keeps the explosion's own height and takes x from the bullet and z from the bullet
            // plus 0.2, in local coordinates.
            explosion.transform.localPosition =
                new Vector3(transform.localPosition.x, explosion.transform.localPosition.y,
                            transform.localPosition.z + 0.2f);
            explosion.Play();
        }
    }
}
