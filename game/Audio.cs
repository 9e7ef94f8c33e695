using UnityEngine;

/// <summary>
/// The level's sounds, each on its own AudioSource. Jumps, rolls and lane changes share the jump
/// sound at different pitches.
/// </summary>
public class Audio : SingletonBehaviour<Audio>
{
    public AudioSource DoubleTap;
    public AudioSource UfoLandingSound;
    public AudioSource PowerUpSound;
    public AudioSource AHitSound;
    public AudioSource BHitSound;
    public AudioSource JumpSound;

    public void PlayJump(float pitch)
    {
        JumpSound.pitch = pitch;
        JumpSound.Play();
    }
}
