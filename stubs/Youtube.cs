// Stand-in for the YouTube video resolver (YoutubeUtils, YoutubeVideoManager). YouTube can't be
// reached here: the resolver yields a frame and hands back a playable address made from the id.
using System;
using System.Collections;

public static class YoutubeUtils
{
    /// <summary>The video id of a watch?v= or youtu.be address.</summary>
    public static string Getvideoid(string url)
    {
        int start = url.Contains("v=") ? url.IndexOf("v=") + 2 : url.IndexOf("youtu.be/") + 9;
        string id = url.Substring(start);
        int end = id.IndexOfAny(new[] { '&', '?', '#' });
        return end < 0 ? id : id.Substring(0, end);
    }
}

public static class YoutubeVideoManager
{
    public static IEnumerator getVideoDownloadUrl(string url, string videoId, Action<string, string> callback)
    {
        yield return null;
        callback(url, "http://video.example/videoplayback?id=" + videoId);
    }
}
