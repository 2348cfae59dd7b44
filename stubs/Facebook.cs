// Stand-in for the Facebook SDK for Unity (FB, FBResult, Facebook.HttpMethod): Init and Login call
// back, and API("/me?fields=...") answers a JSON object with the fields asked for, taken from the
// profile that the host sets in FB.Profile.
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
    public FBResult(string text) { Text = text; }
}

public static class FB
{
    public static Dictionary<string, string> Profile = new Dictionary<string, string>();

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        if (onInitComplete != null) onInitComplete();
    }

    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        if (callback != null) callback(new FBResult(JsonSerializer.Serialize(new Dictionary<string, string> { { "granted_scopes", scope } })));
    }

    public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback)
    {
        string fields = query.Contains("fields=") ? query.Substring(query.IndexOf("fields=") + 7) : "id";
        Dictionary<string, string> answer = fields.Split(',').Where(Profile.ContainsKey).ToDictionary(f => f, f => Profile[f]);
        callback(new FBResult(JsonSerializer.Serialize(answer)));
    }
}
