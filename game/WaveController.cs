/*
 * Once OnStartWave is called, this object moves forward at WaveSpeed and destroys itself after
 * WaveTime seconds, adding a coin to the HUD for each collider named Item(Clone) it enters.
 */
using UnityEngine;

public class WaveController : MonoBehaviour
{
    public bool IsStart = false;
    public float WaveTime = 2;
    public float WaveSpeed = 5;
    void Start ()
    {
    }
	
	void Update ()
    {
	    if(IsStart)
        {
            WaveTime -= Time.deltaTime;
            this.transform.position += Vector3.forward * Time.deltaTime * WaveSpeed;

            if(WaveTime <= 0 )
            {
                IsStart = false;
                Destroy(this.gameObject);
            }
        }
	}

    public void OnStartWave()
    {
        IsStart = true;
        // Collider and renderer are switched on here, so the wave can sit hidden and inert in the
        // scene until started.
        collider.enabled = true;
        renderer.enabled = true;

        //Play Sound
        Audio.Instance.PowerUpSound.Play();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.name == "Item(Clone)")
        {
            Hud.AddCoin();
        }
    }
}
