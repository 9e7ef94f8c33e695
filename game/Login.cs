/*
 * Menu button that starts a Facebook login when no session is valid, and otherwise shares a post,
 * requests scores and awards the posting achievement; after a fresh login the session-opened
 * handler runs the same steps.
 */
using UnityEngine;

public class Login : MenuButton
{

    public ScoreScript score;

    public override void OnTouch()
    {
		Debug.Log ("Facebook logging");
		if(!FacebookMgr.IsLoggedIn())
		{
			Debug.Log ("Facebook new");
			FacebookAndroid.login ();
			// Removing the handler before adding it keeps repeated taps from attaching it more
			// than once.
			FacebookManager.sessionOpenedEvent -= FacebookManager_sessionOpenedEvent;
			FacebookManager.sessionOpenedEvent += FacebookManager_sessionOpenedEvent;
		}
		else
		{
			Debug.Log ("Facebook old");
			if (FacebookMgr.IsLoggedIn())
            {
				Debug.Log ("Facebook is logged");
                Mark();
                FacebookMgr.Share();
                FacebookMgr.GetScore();
                ScoreScript.Instance.AchivmentOnFacebookPost();
            }
            MenuManager.playSound(ESoundType.EST_NEXT);
		}
    }

	
	void FacebookManager_sessionOpenedEvent ()
	{
		if (FacebookMgr.IsLoggedIn())
        {
			Debug.Log ("Facebook is logged");
            Mark();
            FacebookMgr.Share();
            FacebookMgr.GetScore();
            ScoreScript.Instance.AchivmentOnFacebookPost();
        }
	}
}
