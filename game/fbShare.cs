/*
 * Opens the Facebook feed dialog in the browser for AppId, with a link, a title and a redirect
 * URI, each URL-escaped into the query string.
 */
using UnityEngine;

public class fbShare : MenuButton {
	public string AppId = "YOUR_FACEBOOK_APP_ID";
	
	public override void OnTouch()
    {
		string linkTitle = "testing";
		string redirectLink = "http://www.facebook.com";
		
		string appLink= "http://fanpage.example/derby-game/";
		
		string url = "https://www.facebook.com/dialog/feed?app_id=" + AppId 
		+ "&link=" + WWW.EscapeURL(appLink)  
		+ "&name=" + WWW.EscapeURL(linkTitle) 		
		+ "&redirect_uri=" + WWW.EscapeURL(redirectLink);
		
		Application.OpenURL(url);
    }
}
