/*
 * Volume slider for either background or effects sound. Start reads the saved volume, applies it
 * through MenuManager and sizes the meter with Hud.SetToRatio. Touches and holds then map the
 * touch's x position across the collider to a 0 to 1 ratio, apply it and save it.
 */
using UnityEngine;

public class soundBar : MenuButton {

    public MenuElement NextMenuElement;
	public GameObject metter;
	public ESoundBarType type;
	public Vector2 size = new Vector2();
	public float UVWidth = 0.0f;
	
	private static float OFF_MARGIN = 0.08f;
	
	BoxCollider colliderMesh;
	
	public void Start(){
		
		UserData.Load ();
		
		// An empty playerName triggers UserData.Reset before any volume is read.
		if(UserData.playerName.Length == 0)
			UserData.Reset();
		
		size = Hud.GetMeshWidth (transform);
		UVWidth = Hud.GetUVWidth(metter.transform);
		

		colliderMesh = GetComponent<BoxCollider>();
		
		if(type == ESoundBarType.EST_BGS){
			MenuManager.setBGSVolume(UserData.BGSVolume);
			Hud.SetToRatio(metter.transform, UserData.BGSVolume, size, UVWidth);
		}
		else{
			MenuManager.setSFXVolume(UserData.SFXVolume);
			Hud.SetToRatio(metter.transform, UserData.SFXVolume, size, UVWidth);
		}
	}

    /// <summary>
    /// Holding or dragging moves the bar as a touch does.
    /// </summary>
    public override void OnHold()
    {
        OnTouch();
    }
	public override void OnTouch()
	{
		bool isTouched = false;
		Vector3 touchPosition = Vector3.zero;
		
		// Only the first touch counts, and a touch in its Ended phase is ignored.
		if(Input.touches.Length > 0)
		{
			Touch touch = Input.touches[0];
			if(touch.phase != TouchPhase.Ended)
			{
				touchPosition = touch.position;
				isTouched = true;
			}
		}
		
		RaycastHit hit;
		if(isTouched && colliderMesh.Raycast(Camera.main.ScreenPointToRay(touchPosition), out hit, Mathf.Infinity))
		{
		    float rightPart = colliderMesh.bounds.max.x;
			// Distance from the right edge divided by the width gives -1 at the left edge and 0 at
			// the right; adding 1 maps this to 0 to 1. With bounds from x 2 to 6 and a hit at 3,
			// (3 - 6) / 4 = -0.75, so the ratio is 0.25.
			float percent = (hit.point.x - rightPart)/colliderMesh.bounds.size.x;
			percent++;
			
			// Ratios under 0.08 snap to 0, so a touch near the left edge gives silence.
			if(percent < OFF_MARGIN)
				percent = 0.0f;
			
			Hud.SetToRatio(metter.transform, percent, size, UVWidth);
			
			if(type == ESoundBarType.EST_BGS){
				UserData.BGSVolume = percent;
				MenuManager.setBGSVolume(percent);
			}
			else{
				UserData.SFXVolume = percent;
				MenuManager.setSFXVolume(percent);
				// The click sound plays at the new effects volume.
				MenuManager.playSound(ESoundType.EST_NEXT);
			}
				
			UserData.Save();
		}
	}
}
