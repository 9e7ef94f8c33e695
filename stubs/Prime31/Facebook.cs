// Stand-in for the Facebook plug-in: a local sign-in and social service, with no network. The
// phone's account is one local user whose id and name come from the settings FACEBOOK_USER_ID and
// FACEBOOK_USER_NAME. Sessions, granted permissions, posts and the app's scores are kept in memory;
// answers and events come on the next frame, as the plug-in's do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
    public enum HTTPVerb { GET }

    public class Facebook
    {
        static readonly Facebook service = new Facebook();
        internal static bool sessionOpen;
        internal static readonly List<object> permissions = new List<object>();
        static readonly Dictionary<string, int> scores = new Dictionary<string, int>();
        static string appId = string.Empty, appName = string.Empty;
        static readonly List<Action> waiting = new List<Action>();

        // The messages posted through the service, in order.
        public static readonly List<string> Posts = new List<string>();

        public static Facebook instance { get { return service; } }

        internal static string UserId { get { return Setting("FACEBOOK_USER_ID", "100001"); } }
        internal static string UserName { get { return Setting("FACEBOOK_USER_NAME", "Local Player"); } }

        static string Setting(string name, string fallback)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        // The service's record of the app: the host makes it from the values the game uses.
        public static void RegisterApp(string id, string name)
        {
            appId = id;
            appName = name;
        }

        internal static void Later(Action call)
        {
            Engine.Post(call);
        }

        internal static void OpenSession()
        {
            sessionOpen = true;
            var asked = waiting.ToList();
            waiting.Clear();
            foreach (var ask in asked)
                ask();
        }

        public void graphRequest(string graphPath, HTTPVerb httpMethod, Action<string, object> completionHandler)
        {
            if (!sessionOpen)
                Later(() => completionHandler("An active access token must be used to query information about the current user.", null));
            else if (graphPath != "me" || httpMethod != HTTPVerb.GET)
                Later(() => completionHandler("Unsupported request: " + httpMethod + " " + graphPath, null));
            else
                Later(() => completionHandler(null, new Hashtable { { "id", UserId }, { "name", UserName } }));
        }

        public void getAppAccessToken(string appId, string appSecret, Action<string> completionHandler)
        {
            Later(() => completionHandler(appId + "|" + Math.Abs(appSecret.GetHashCode()).ToString("x")));
        }

        public void postMessageWithLink(string message, string link, string linkName, Action<string, object> completionHandler)
        {
            if (!sessionOpen)
            {
                Later(() => completionHandler("The session is not open.", null));
                return;
            }
            Posts.Add(message + " " + link + " (" + linkName + ")");
            string id = UserId + "_" + Posts.Count;
            Later(() => completionHandler(null, new Hashtable { { "id", id } }));
        }

        // The app's kept scores, highest first. Asked before the user signs in, they are answered
        // once the session opens.
        public void getScores(string userId, Action<string, object> completionHandler)
        {
            if (!sessionOpen)
            {
                waiting.Add(() => getScores(userId, completionHandler));
                return;
            }
            var data = new ArrayList();
            if (userId == appId)
                foreach (var score in scores.OrderByDescending(s => s.Value))
                    data.Add(new Hashtable
                    {
                        { "user", new Hashtable { { "id", score.Key }, { "name", score.Key == UserId ? UserName : score.Key } } },
                        { "score", score.Value },
                        { "application", new Hashtable { { "id", appId }, { "name", appName } } }
                    });
            Later(() => completionHandler(null, new Hashtable { { "data", data } }));
        }

        // Keeps the signed-in user's score for the app.
        public void postScore(string userId, int score, Action<bool> completionHandler)
        {
            bool kept = sessionOpen && userId == UserId;
            if (kept)
                scores[userId] = score;
            Later(() => completionHandler(kept));
        }
    }

    public static class Utils
    {
        public static void logObject(object obj)
        {
            Debug.Log(Describe(obj));
        }

        static string Describe(object obj)
        {
            var table = obj as IDictionary;
            if (table != null)
                return "{" + string.Join(", ", table.Keys.Cast<object>().Select(k => k + ": " + Describe(table[k]))) + "}";
            var list = obj as IList;
            if (list != null)
                return "[" + string.Join(", ", list.Cast<object>().Select(Describe)) + "]";
            return obj == null ? "null" : obj.ToString();
        }
    }
}
