/*
 * Loops a tower's firing animation. Each frame the clip stops once it passes a fraction of its
 * length or the player dies, and restarts while the player lives. RestartAnimation, called by the
 * bullet on contact, hides the bullet until the next restart shows it again.
 */
using UnityEngine;

public class TowerController : MonoBehaviour
{
    public GameObject bullet;
    private Animation animation;
    private bool restart;

    public float shootSpeed = 1;//Animation Speed
    public float animationLength = 1;

    void Awake() 
    {
        animation = GetComponent<Animation>(); 
        animation["Take 001"].speed = shootSpeed;
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	// animationLength is a fraction of the clip: a 2 s clip with 0.5 stops after 1 s at speed 1.
	if(animation["Take 001"].time > animation["Take 001"].length*animationLength
           || PlayerMove.Instance.IsDead) {
	        animation.Stop();
	}
    if (!animation.isPlaying && !PlayerMove.Instance.IsDead)
	{
	    if (restart)
	    {
	        bullet.collider.enabled = true;
	        bullet.renderer.enabled = true;
	        restart = false;
	    }
        animation.Play();
	}
	}

    public void RestartAnimation()
    {
        bullet.collider.enabled = false;
        bullet.renderer.enabled = false;
        restart = true;
    }
}
