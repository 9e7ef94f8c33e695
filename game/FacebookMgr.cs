/*
 * Static wrappers around the plugin's Android Facebook API, with one scene component that
 * initialises the plugin in Awake and listens for session events while enabled. When a session
 * opens, GetMe stores the user's id and GetPublishPermissions checks the granted permissions or
 * requests the missing ones. PostScore needs the id that GetMe stores. GetScore fetches scores and
 * keeps only this app's entries as name and score pairs. It sorts them by numeric score and hands
 * them to Leaderboards subscribers. Failures are reported through the shared lastError string.
 */
using System;
using UnityEngine;
using Prime31;
using System.Collections;
using System.Collections.Generic;

public class FacebookMgr : MonoBehaviour {
	public delegate void OnLeaderboards(List<StringPair> leaderboards);
	/// <summary>
	/// Raised from onGetScore with the filtered list sorted ascending; it is not raised when the
	/// request fails or any entry is malformed.
	/// </summary>
	public static event OnLeaderboards Leaderboards;
	/// <summary>
	/// Set true when both publish permissions are already granted or when reauthorization succeeds;
	/// nothing in this class sets it back to false, not even LogOut.
	/// </summary>
	static bool hasPublishPermission;

	static readonly string appID = "YOUR_FACEBOOK_APP_ID";
	static readonly string appSecret = "YOUR_FACEBOOK_APP_SECRET";

	// RoboPop Trek app name
	static readonly string fbAppName = "RoboPop Trek";

	// Currently logged in user
	static string userId = string.Empty;
    
    /// <summary>
    /// Holds the message of the latest failure from GetMe or the score handlers; successful calls
    /// never clear it, so it may describe an earlier call.
    /// </summary>
    public static string lastError = string.Empty;
	
    /* Public Methods */

    public static string getUserId() {
        return userId;
    }

	public static bool isPublishPermission() {
		return hasPublishPermission;
	}

	public static bool IsLoggedIn() {
		Debug.Log("Session valid? "+FacebookAndroid.isSessionValid());
		return FacebookAndroid.isSessionValid();
	}
    
    
    /* Built-in Methods */
	
	void Awake() {
		Debug.Log("Facebook Init");
		FacebookAndroid.init(true);
	}

	void OnEnable() {
		// Handlers are attached per instance, so login events reach OnLoginSucceeded only while a
		// FacebookMgr component is enabled in the scene.
		FacebookManager.sessionOpenedEvent += OnLoginSucceeded;
		FacebookManager.reauthorizationSucceededEvent += OnReAuthSucceeded;
	}

	
	void OnDisable() {
		FacebookManager.sessionOpenedEvent -= OnLoginSucceeded;
		FacebookManager.reauthorizationSucceededEvent -= OnReAuthSucceeded;
	}

	
	/* Private Methods */

	void OnLoginSucceeded() {
		GetMe();
		GetPublishPermissions();
	}
	
	
	void OnReAuthSucceeded() {
		hasPublishPermission = true;
	}

	
	/* Login / Log out */
	public static void LogIn() {
		string[] readPermissions = new string[1] { "email" };
		FacebookAndroid.loginWithReadPermissions(readPermissions);
	}
	
	
	public static void LogOut() {
		FacebookAndroid.logout();
	}
	
	
	/* Facebook Request Wrappers */
	public static void GetMe() {
		// The callback runs asynchronously; on success it stores the user id needed by PostScore
		// and requests an app access token whose result is ignored.
		Facebook.instance.graphRequest("me", HTTPVerb.GET, delegate(string error, object obj) {
			if (error != null) {
				lastError = error.ToString();
				return;
			}
			if (obj == null) {
				lastError = "GetMe null object";
				return;
			}

            // Id of the currently logged in user
            Hashtable result = obj as Hashtable;
            userId = result["id"].ToString();
            Debug.Log("me Graph Request finished: ");
			Prime31.Utils.logObject(result);
            Facebook.instance.getAppAccessToken(appID, appSecret, delegate(string s) {}) ;
		});
	}

	public static void requestAccessToken() {
		Facebook.instance.getAppAccessToken(appID, appSecret, delegate(string s) {}) ;
	}

	public static string getAccessToken() {
		return FacebookAndroid.getAccessToken();
	}
	
	
	/// <summary>
	/// Asks only for what is missing: with publish_actions alone it requests publish_stream, and
	/// with neither it requests both; in those cases the flag waits for
	/// reauthorizationSucceededEvent.
	/// </summary>
	public static void GetPublishPermissions() {
		// we need both publish_stream and publish_actions so lets check them
		var permissions = FacebookAndroid.getSessionPermissions();

		var hasPublishActions = false;
		var hasPublishStream = false;

		for (var i = 0; i < permissions.Count; i++) {
			var permission = permissions[i] as string;
			if (permission == "publish_actions")
				hasPublishActions = true;
			else if (permission == "publish_stream")
				hasPublishStream = true;
		}

		if (hasPublishActions && hasPublishStream) {
			hasPublishPermission = true;
		} else {
			// request only the missing permssions
			string[] publishPermissions;
			if (hasPublishActions)
				publishPermissions = new string[1] { "publish_stream" };
			else if (hasPublishStream)
				publishPermissions = new string[1] { "publish_actions" };
			else
				publishPermissions = new string[2] { "publish_actions", "publish_stream" };

			Debug.Log("getpublish()");
			FacebookAndroid.reauthorizeWithPublishPermissions(publishPermissions, FacebookSessionDefaultAudience.Everyone);
		}
	}
    
    public static void Share() {	
		string text     = "Hey, I`ve just finished playing RoboPop Trek. This game is awesome. \nJoin RoboPop Fan Club in our quest!";
        string link     = "https://fanclub.example/pages/game";
        Facebook.instance.postMessageWithLink(text, link, fbAppName, delegate (string error, object obj){});
    }

    private static void onGetScore(string error, object result) {
        if (error != null) {
            Debug.LogError(error);
            return;
        }
        var dict = (IDictionary)result;
        // A null result is recorded in lastError; a result that is not a dictionary makes the cast
        // above throw instead.
        if (dict == null) {
            lastError = "no data recived";
            return;
        }
        var games = (IList) (dict["data"]);
            
        // Map of "Friend Name" - Score
        Dictionary<string, string> userScores = new Dictionary<string, string>();
        
        // Any malformed entry ends the update here, so subscribers never receive partial data.
        if (!onGetScores_UserScore(games, userScores)) {
             return;
        }
        
        // sort from min to max
        List<StringPair> myList = new List<StringPair>();
        onGetScore_SortScores(userScores, myList);
        
        // invoke delegates
        if (Leaderboards != null) {
            Leaderboards(myList);
        }
    }
    
    /// <summary>
    /// Sorts by numeric score ascending, e.g. "30","5","12" order as 5, 12, 30, where string order
    /// would give 12, 30, 5. An empty map only sets lastError and still yields an empty list;
    /// int.Parse throws if a score is not an integer string.
    /// </summary>
    static void onGetScore_SortScores(Dictionary<string, string> userScores, List<StringPair> myList) {
        if (userScores.Count == 0) {
            lastError = "no data to sort";
        }
        foreach (var pair in userScores) {
            myList.Add(new StringPair(pair.Key, pair.Value));
        }        
        myList.Sort(delegate(StringPair x, StringPair y)
        {
            return int.Parse(x.Value).CompareTo(int.Parse(y.Value));
        });
    }
    
    /// <summary>
    /// Keeps entries whose application name equals fbAppName, keyed by user name, so a later entry
    /// for the same name overwrites the earlier score; returns false at the first entry lacking
    /// application, user or score.
    /// </summary>
    static bool onGetScores_UserScore(IList games, Dictionary<string, string> userScores) {
        if (games == null) {
            lastError = "No FB Games";
            Debug.Log("FB::Games;;PPP");
            return false;
        }
        foreach (IDictionary game in games) {
            if (game["application"] == null) {
                lastError = "No FB Games Application";
                Debug.Log("FB::Games::Application");
                return false;
            }
            Debug.Log(((IDictionary)(game["application"]))["name"]);
            
            if (((IDictionary)(game["application"]))["name"] as string == fbAppName) {
                if (game["user"] == null) {
                    Debug.Log("FB::Games::User");
                    return false;
                }
                if (game["score"] == null) {
                    Debug.Log("FB::Games::Score");
                    return false;
                }
                userScores[((IDictionary)(game["user"]))["name"] as string] = game["score"].ToString();
            }
        }
        return true;
    }
    
    public static void GetScore() {
        Facebook.instance.getScores(appID, onGetScore);
    }

    public static void PostScore() {
        // userId is filled only by GetMe's callback, so a call before that completes just logs and
        // returns.
        if (string.IsNullOrEmpty(userId)) {
			Debug.Log("First call the 'me' graph request to gather the user's userId");
			return;
		}
		Debug.Log("*** POSTING SCORE: "+UserData.globalPoints);
        Facebook.instance.postScore(userId, UserData.globalPoints, delegate(bool didSucceed) {
			Debug.Log("score post suceeded? "+userId+" "+didSucceed);
		});
    }
}

public class StringPair {
    public StringPair(string _key, string _value) {
        Key = _key;
        Value = _value;
    }
    public string Key       { get; set; }
    public string Value     { get; set; }
}
