/*
 * Loads the scene named through StartLoading one second after this object becomes visible; names
 * of one character or fewer are ignored.
 */
using UnityEngine;

public class loading : MonoBehaviour {
	
	/// <summary>
	/// Static, so a button in another object can set the scene name before this loader becomes
	/// visible.
	/// </summary>
	public static string sceneName = string.Empty;
	
	public static void StartLoading(string scene){
		sceneName = scene;
	}
	
	private bool loadingBegin = false;
	private float timeDelay = 1.0f;
	
    public void OnBecameVisible()
    {
		if(sceneName.Length <= 1)
			return;
		
		loadingBegin = true;
    }
	
	public void Update(){
		if(!loadingBegin)
			return;
		
		timeDelay -= Time.deltaTime;
		
		if(timeDelay <= 0.0f)
			Application.LoadLevel(sceneName);
	}
}
