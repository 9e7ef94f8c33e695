/*
 * Opens a Twitter intent page in the browser with a fixed, URL-escaped message.
 */
using UnityEngine;

public class twitterShare : MenuButton {

    public override void OnTouch()
    {
		string postText = WWW.EscapeURL("Hey I`ve just play Steampunk Roller Derby and it was awesome. You should try it!!!");
		
		string url = "https://twitter.com/intent/tweet?text=" + postText;
		
		Application.OpenURL(url);
    }
}
