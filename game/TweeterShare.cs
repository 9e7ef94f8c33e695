/*
 * Opens a Twitter intent page in the browser with a fixed message and link, then plays the click
 * sound.
 */
using UnityEngine;

public class TweeterShare : MenuButton {

	public override void OnTouch()
	{
		Debug.Log("Tweeter post");
		
		var postContent = WWW.EscapeURL("Hey, I`ve just finished playing RoboPop Trek. This game is awesome. \nJoin RoboPop Fan Club in our quest!");
		var link = WWW.EscapeURL("https://fanpage.example/trek-game");
		
		
		// The text and the link are escaped separately, so the line break and spaces in the text
		// stay inside the text parameter.
		string url = "https://twitter.com/intent/tweet?text=" + postContent
		+ "&url=" + link;
		
		Application.OpenURL(url);
		
		MenuManager.playSound(ESoundType.EST_NEXT);
	}
}
