/*
 * Toggle button that mutes or unmutes all audio through AudioListener and saves the choice as
 * UserData.SFXVolume.
 */
using UnityEngine;

public class MuteSound : MenuButton {

    bool isMuted;
	public Material OnMaterial;
	public Material OffMaterial;

	void Start () {
		// Any saved volume other than exactly 1 starts muted, so a partial volume set elsewhere
		// also counts as muted.
		Mute (UserData.SFXVolume != 1.0f);
	}
	
	void Update () {
	
	}

    public override void OnTouch()
    {
        if (isMuted != true) isMuted = true;
        else isMuted = false;

        Mute(isMuted);
    }

    /// <summary>
    /// Mute also sets the matching material and saves, so the call from Start writes the saved
    /// value back as 0 or 1.
    /// </summary>
    void Mute(bool mute)
    {
        isMuted = mute;
        if (!mute)
        {
            AudioListener.volume = 1;
            UserData.SFXVolume = 1;

            renderer.material = OnMaterial;
        }
        else
        {
            AudioListener.volume = 0;
            UserData.SFXVolume = 0;

            renderer.material = OffMaterial;
        }
        UserData.Save();
    }
}
