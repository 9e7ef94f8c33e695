// Stand-in for the Facebook plug-in's Android calls and events (global names, as the plug-in has
// them): the local user's session and its permissions. See Facebook.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using Prime31;

public enum FacebookSessionDefaultAudience { Everyone }

public static class FacebookAndroid
{
    static bool initialized;

    public static void init(bool printDebugOutput)
    {
        initialized = true;
    }

    public static bool isSessionValid()
    {
        return Facebook.sessionOpen;
    }

    public static string getAccessToken()
    {
        return Facebook.sessionOpen ? "local-token-" + Facebook.UserId : string.Empty;
    }

    public static void login()
    {
        loginWithReadPermissions(new string[0]);
    }

    // The local user accepts: the session opens with the asked permissions.
    public static void loginWithReadPermissions(string[] permissions)
    {
        if (!initialized)
            throw new InvalidOperationException("FacebookAndroid.init must be called first");
        Grant(new[] { "public_profile" }.Concat(permissions));
        Facebook.OpenSession();
        Facebook.Later(FacebookManager.OnSessionOpened);
    }

    public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience defaultAudience)
    {
        if (!Facebook.sessionOpen)
            return;
        Grant(permissions);
        Facebook.Later(FacebookManager.OnReauthorizationSucceeded);
    }

    static void Grant(IEnumerable<string> permissions)
    {
        foreach (var p in permissions)
            if (!Facebook.permissions.Contains(p))
                Facebook.permissions.Add(p);
    }

    public static void logout()
    {
        Facebook.sessionOpen = false;
        Facebook.permissions.Clear();
    }

    public static List<object> getSessionPermissions()
    {
        return Facebook.permissions.ToList();
    }
}

public static class FacebookManager
{
    public static event Action sessionOpenedEvent;
    public static event Action reauthorizationSucceededEvent;

    internal static void OnSessionOpened()
    {
        var handler = sessionOpenedEvent;
        if (handler != null)
            handler();
    }

    internal static void OnReauthorizationSucceeded()
    {
        var handler = reauthorizationSucceededEvent;
        if (handler != null)
            handler();
    }
}
