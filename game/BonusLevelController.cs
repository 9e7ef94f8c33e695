using UnityEngine;

public class BonusLevelController : MonoBehaviour 
{
	public static float animationTime = 0;
	
	// Use this for initialization
	void Start () 
	{
		// Starts the "Take 001" clip at animationTime, a static that keeps its value across scene
		// loads.
		this.GetComponent<Animation>()["Take 001"].time = animationTime;		
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
