/*
 * Draws textStr with the immediate-mode GUI over a world object, following Label's screen position
 * each frame. Start also loads UserData, keeps the screen awake and picks smallFont for screens
 * 480 pixels wide or less.
 */
using UnityEngine;

public class StaticTextMenuGUI : MonoBehaviour 
{
	public GameObject Label;
	public Camera worldCamera;
	
	public Vector3 offset;
	public string textStr = "text"; 
	
	public GUIStyle style = new GUIStyle();
	
	public Font smallFont;
	public Font largeFont;
	
	private float screenWidth;
    private float screenHeight;

    private float fieldHeight;
    private float fieldWidth;

    void Start()
    {
        screenWidth = Screen.width;
        screenHeight = Screen.height;

        fieldWidth = 200;
        fieldHeight = 48;
		
		UserData.Load();
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		
		if(Screen.width <= 480)
			this.style.font = smallFont;
		else
			this.style.font = largeFont;
	}

    void OnGUI()
    {
        screenWidth =  Screen.width;
        screenHeight = Screen.height;

        fieldWidth = screenWidth * 0.4f; 
        fieldHeight = screenHeight * 0.2f;
		
		var pos = worldCamera.WorldToScreenPoint(Label.transform.position + offset);
		
        // Screen y is flipped because WorldToScreenPoint counts from the bottom and GUI rects
        // count from the top. The box is 40% by 20% of the screen, shifted a quarter of its size
        // left and up from the point.
        GUI.Label(new Rect(pos.x-fieldWidth/4,screenHeight-pos.y-fieldHeight/4,fieldWidth,fieldHeight), textStr, style);
    }

}
