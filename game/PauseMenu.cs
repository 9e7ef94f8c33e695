/*
 * Slides the pause menu from VerticalPossitionOffset to EndVerticalPossitionOffset when shown and
 * back when hidden. OnShow and OnHide only set static flags, OnShow also freezing time; Update
 * runs the slide, and at the end of the slide-out it restores the HUD and timeScale. PauseInput
 * handles the three buttons, fed by Hud.HudInput while IsPause is set.
 */
using UnityEngine;

public class PauseMenu : SingletonBehaviour<PauseMenu>
{
	
	Rect ResumeRect;
	Rect RestartRect;
	Rect QuitRect;
	
	public GameObject Resume;
	public GameObject Restart;
	public GameObject Quit;
	
	float onPauseDeltaTime;
	
	private static bool bHide = false;
	
	private float fTimer = 0.0f;
	
	public float VerticalPossitionOffset = 4.3f;
	public float EndVerticalPossitionOffset = 2.0f;
	
	public static bool IsPause = false;
	
	public float Acceleration = 1.0f;
	
	void Awake()
	{
		transform.localPosition = new Vector3(0,VerticalPossitionOffset,transform.localPosition.z);
		InitButtons();
		// The static flags survive scene loads, and Restart reloads without calling OnHide, so
		// Awake clears them.
		bHide=false;
		
		bShow = false;
		IsPause = false;
	}
	
	private static bool bShow=false;
	public static void OnShow()
	{
		IsPause = true;
		
		//set flag to later show the buttons
		bShow=true;
		bHide=false;
		
		Time.timeScale=0.0f;
	}
	
	public static void OnHide()
	{
		bHide=true;
		bShow=false;
		// Taps go back to the HUD at once, but time stays frozen until the slide-out ends.
		IsPause = false;
	}
	
	void Update()
	{
		
		// Time.deltaTime would be zero here because OnShow set timeScale to 0.
		onPauseDeltaTime = TimeController.RealTimeDelta;
		
		if(!bHide&&bShow)
		{
			fTimer += onPauseDeltaTime;
			
			// Lerp clamps its factor to 1, so VOFF reaches the end value exactly and the check
			// below fires; with Acceleration 1 the slide takes one second.
			float VOFF =  Mathf.Lerp(VerticalPossitionOffset, EndVerticalPossitionOffset, fTimer * Acceleration);
			
			Vector3 tmpLP = this.transform.localPosition;
			
			tmpLP.y = VOFF;
			
			this.transform.localPosition = tmpLP;
			
			if( VOFF == EndVerticalPossitionOffset )
			{
				bShow=false;
				fTimer = 0.0f;
				InitButtons();
			}
		}
		
		
		if(!bShow&&bHide)
		{
			fTimer += onPauseDeltaTime;
			
			float VOFF =  Mathf.Lerp(EndVerticalPossitionOffset, VerticalPossitionOffset, fTimer * Acceleration);
			
			Vector3 tmpLP = this.transform.localPosition;
			
			tmpLP.y = VOFF;
			
			this.transform.localPosition = tmpLP;
			
			if( VOFF == VerticalPossitionOffset )
			{
				bHide=false;
				fTimer = 0;
				InitButtons();
				Hud.ShowHud();
				Time.timeScale=1.0f;
			}
		}
	}
	
	public static bool PauseInput(GameObject touchedObject,TouchPhase phase)
	{
		bool isInputHandled = true;
		
		switch(touchedObject.name)
		{
		case "Resume":
			if(phase == TouchPhase.Began)
			{
				OnHide();
			}
			break;
		case "Restart":
			if(phase == TouchPhase.Began)
			{
				// timeScale is global and persists across loads, so it is reset before leaving a
				// paused scene.
				Time.timeScale = 1.0f;
				Application.LoadLevel(Application.loadedLevel);
			}
			break;
		case "Quit":
			if(phase == TouchPhase.Began)
			{
				Time.timeScale = 1.0f;
				MenuManager.startElement = "summary_screen";
				Application.LoadLevel(0);
			}
			break;
		default:
			isInputHandled = false;
			break;
		}
		
		return isInputHandled;
	}
	
	void InitButtons()
	{
		
	}
}
