// Stand-in for the Facebook SDK for Unity (6.x API): FB, FBResult, the delegates and
// Facebook.HttpMethod, the members the game's scripts call. Facebook is a sign-in service, so
// this stand-in knows ONE local user: id from the setting (environment variable) FB_USER_ID
// (default "2001"), name from FB_USER_NAME (default "Fb User"), friends from FB_FRIENDS ("id:name"
// pairs separated by commas, default none), pictures served by the game server stand-in
// (GAME_SERVER_URL + "fb/photo/<id>.png"). Login signs that user in. API answers "me?fields=..."
// with that user and "?fields=...&ids=a,b" with the ids it knows (the local user and the friends;
// unknown ids are left out).
// AppRequest answers with the "to" ids it was given; given none, it answers as the player picking
// all the friends in the dialog, or as cancelled when there are none. Feed records the post in
// FB.FeedPosts and answers success. Callbacks are called at once.
using System;
using System.Collections.Generic;
using Facebook;
using Newtonsoft.Json;
using UnityEngine;

public delegate void InitDelegate();
public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
    public FBResult(string text, string error = null)
    {
        Text = text;
        Error = error;
    }

    public string Text { get; private set; }
    public string Error { get; private set; }
}

public static class FB
{
    /// <summary>Each post Feed made, by its parameter names.</summary>
    public static readonly List<Dictionary<string, string>> FeedPosts = new List<Dictionary<string, string>>();

    static string UserId { get { return Environment.GetEnvironmentVariable("FB_USER_ID") ?? "2001"; } }
    static string UserName { get { return Environment.GetEnvironmentVariable("FB_USER_NAME") ?? "Fb User"; } }

    /// <summary>The local user's friends, id to name, from FB_FRIENDS ("id:name,id:name").</summary>
    static Dictionary<string, string> Friends
    {
        get
        {
            var friends = new Dictionary<string, string>();
            foreach (string pair in (Environment.GetEnvironmentVariable("FB_FRIENDS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = pair.IndexOf(':');
                if (colon > 0) friends[pair.Substring(0, colon).Trim()] = pair.Substring(colon + 1).Trim();
            }
            return friends;
        }
    }

    static string PhotoBase { get { return Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8080/"; } }

    /// <summary>The session is kept on the device (its PlayerPrefs), as the SDK keeps its token.</summary>
    public static bool IsLoggedIn
    {
        get { return PlayerPrefs.GetString("FB stand-in session") == UserId; }
        private set { PlayerPrefs.SetString("FB stand-in session", value ? UserId : ""); }
    }

    public static void Init(InitDelegate onInitComplete)
    {
        if (onInitComplete != null) onInitComplete();
    }

    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        IsLoggedIn = true;
        Debug.Log("FB: " + UserId + " logged in with scope " + scope);
        Answer(callback, new Dictionary<string, object> { { "is_logged_in", true }, { "user_id", UserId } });
    }

    /// <summary>
    /// Answers Graph lookups of users: "me" or a comma-separated "ids" list, with the "fields" asked
    /// (id, name, picture; id and name when none are asked).
    /// </summary>
    public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
    {
        int q = query.IndexOf('?');
        string path = q < 0 ? query : query.Substring(0, q);
        string fields = "id,name";
        string ids = null;
        if (q >= 0)
        {
            foreach (string pair in query.Substring(q + 1).Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq < 0) continue;
                string value = Uri.UnescapeDataString(pair.Substring(eq + 1));
                if (pair.Substring(0, eq) == "fields") fields = value;
                if (pair.Substring(0, eq) == "ids") ids = value;
            }
        }
        if (path == "me")
        {
            if (!IsLoggedIn) { Answer(callback, null, "An active access token must be used to query information about the current user."); return; }
            Answer(callback, User(fields, UserId, UserName));
            return;
        }
        if (path == string.Empty && ids != null)
        {
            var found = new Dictionary<string, object>();
            Dictionary<string, string> known = Friends;
            known[UserId] = UserName;
            foreach (string id in ids.Split(','))
                if (known.ContainsKey(id.Trim())) found[id.Trim()] = User(fields, id.Trim(), known[id.Trim()]);
            Answer(callback, found);
            return;
        }
        Answer(callback, null, "Unsupported get request: " + query);
    }

    public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null,
        int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
    {
        if (to == null || to.Length == 0) to = new List<string>(Friends.Keys).ToArray();
        if (to.Length == 0)
        {
            Answer(callback, new Dictionary<string, object> { { "cancelled", true } });
            return;
        }
        Answer(callback, new Dictionary<string, object> { { "request", DateTime.UtcNow.Ticks.ToString() }, { "to", to } });
    }

    public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "",
        string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "",
        string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null,
        FacebookDelegate callback = null)
    {
        FeedPosts.Add(new Dictionary<string, string>
        {
            { "toId", toId }, { "link", link }, { "linkName", linkName }, { "linkCaption", linkCaption },
            { "linkDescription", linkDescription }, { "picture", picture }, { "mediaSource", mediaSource },
            { "actionName", actionName }, { "actionLink", actionLink }, { "reference", reference }
        });
        Debug.Log("FB: feed post by " + UserId + ": " + linkName + " " + link);
        Answer(callback, new Dictionary<string, object> { { "id", UserId + "_" + FeedPosts.Count } });
    }

    static Dictionary<string, object> User(string fields, string id, string name)
    {
        var user = new Dictionary<string, object>();
        foreach (string field in fields.Split(','))
        {
            if (field == "id") user["id"] = id;
            if (field == "name") user["name"] = name;
            if (field == "picture")
                user["picture"] = new Dictionary<string, object> { { "data", new Dictionary<string, object> {
                    { "url", PhotoBase + "fb/photo/" + id + ".png" }, { "is_silhouette", false } } } };
        }
        return user;
    }

    static void Answer(FacebookDelegate callback, object json, string error = null)
    {
        if (callback != null) callback(new FBResult(json == null ? string.Empty : JsonConvert.SerializeObject(json), error));
    }
}

namespace Facebook
{
    public enum HttpMethod
    {
        GET
    }
}
