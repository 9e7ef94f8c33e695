/*
 * Draws the player-name field over a world object and mirrors saved player data into text labels.
 * Start loads UserData and picks the input font by screen width. OnGUI places the field each frame
 * and writes edits back to UserData.playerName, which Update copies to the labels.
 */
using UnityEngine;

public class playMenuTextInput : MonoBehaviour
{
    private float screenWidth = 0;
    private float screenHeight = 0;
    private float fieldWidth  = 0;
    private float fieldHeight = 0;

    public GameObject newGameTextField;
    public TextMesh PlayerNameLabel;
    public TextMesh PlayerPointsLabel;
    public TextMesh[] CoinsInfoLabel;
    
    public GUIStyle mStyle  = new GUIStyle();
    public GUIStyle inputStyle  = new GUIStyle();
    
    public Font smallFontInput;
    public Font largeFontInput;
	
	void Start()
    {
		screenWidth = Screen.width;
        screenHeight = Screen.height;
		
		fieldWidth = 200f;
		fieldHeight = 30f;
        UserData.Load();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// Widths between 480 and 1024 keep the font the style already had.
		if(Screen.width <= 480)
		{
			inputStyle.font = smallFontInput;
			
		}
		else if(Screen.width >= 1024)
		{
			inputStyle.font = largeFontInput;
		}
    }
	
	void OnGUI()
	{
		inputStyle.normal.textColor = new Color(inputStyle.font.material.color.r, inputStyle.font.material.color.g, inputStyle.font.material.color.b, 1f);
		
		// GUI y runs downward, so the projected y is flipped below; at 1280x720 the field is
		// 512x72 and its top-left sits 128 pixels left of and 18 pixels above the projected point,
		// with input capped at 18 characters.
		Vector3 textfieldPoint = camera.WorldToScreenPoint(newGameTextField.transform.position);
		screenWidth = Screen.width;
        screenHeight = Screen.height;
		fieldWidth = screenWidth * 0.4f;
		fieldHeight = screenHeight * 0.1f;
		UserData.playerName = GUI.TextArea(new Rect(textfieldPoint.x - fieldWidth*0.25f, screenHeight - textfieldPoint.y - fieldHeight*0.25f, fieldWidth, fieldHeight), UserData.playerName, 18, inputStyle);
	}
	
    public void Update()
    {
        PlayerNameLabel.text = UserData.playerName;
        PlayerPointsLabel.text = UserData.globalPoints.ToString();
		
		foreach(TextMesh label in CoinsInfoLabel)
		{
        	label.text = UserData.coins.ToString();
		}
    }
}
