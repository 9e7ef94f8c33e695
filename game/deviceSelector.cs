/*
 * Selects the device mode. Touching stores and saves deviceType and moves the marker onto this
 * button, while Update keeps the marker on whichever selector matches the saved mode.
 */
using UnityEngine;

public class deviceSelector : MenuButton {

	public GameObject marker;
	public EDeviceMode deviceType;
	
    public override void OnTouch()
    {
		UserData.deviceMode = deviceType;
		UserData.Save();
		marker.transform.position = gameObject.transform.position;
		
		MenuManager.playSound(ESoundType.EST_NEXT);
    }

	public void Update () {
		if(UserData.deviceMode == deviceType){
			marker.transform.position = gameObject.transform.position;
		}
	}
}
