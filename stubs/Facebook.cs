// Stand-in for the Facebook SDK for Unity (FB, FBResult, Facebook.HttpMethod): Init and Login call
// back (Login logs in unless the host has set CancelNextLogin), and API("/me?fields=...") answers a
// JSON object with the fields asked for, taken from the profile that the host sets in FB.Profile,
// or an error when not logged in.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Facebook
{
    public enum HttpMethod { GET, POST, DELETE }
}

public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isUnityShown);
public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
    public string Text { get; private set; }
    public string Error { get; private set; }
    public FBResult(string text, string error = null) { Text = text; Error = error; }
}

public static class FB
{
    public static Dictionary<string, string> Profile = new Dictionary<string, string>();
    /// <summary>Set by the host: the user closes the next login dialog.</summary>
    public static bool CancelNextLogin;
    public static bool IsLoggedIn { get; private set; }

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        if (onInitComplete != null) onInitComplete();
    }

    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        IsLoggedIn = !CancelNextLogin;
        CancelNextLogin = false;
        if (callback != null) callback(new FBResult(JsonSerializer.Serialize(new Dictionary<string, string> { { "granted_scopes", IsLoggedIn ? scope : "" } })));
    }

    public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback)
    {
        if (!IsLoggedIn) { callback(new FBResult("", "not logged in")); return; }
        string fields = query.Contains("fields=") ? query.Substring(query.IndexOf("fields=") + 7) : "id";
        Dictionary<string, string> answer = fields.Split(',').Where(Profile.ContainsKey).ToDictionary(f => f, f => Profile[f]);
        callback(new FBResult(JsonSerializer.Serialize(answer)));
    }
}
