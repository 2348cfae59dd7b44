/*
 * Loads JSON either from a URL inside a coroutine or at once from the Resources text asset
 * JSON/AppData. Both paths hand the parsed root and a success flag to the caller's callback.
 */
using SimpleJSON;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts
{
    public static class JSONParser
    {
        private static MonoBehaviour instance;

        public delegate void JsonLoadedCallback(JSONNode jsonLoaded, bool success);

        /// <summary>
        /// Must be started with StartCoroutine by some MonoBehaviour; the callback runs after the
        /// download completes.
        /// </summary>
        public static IEnumerator ExternalLoadCoroutine(string url, JsonLoadedCallback Callback)
        {
            WWW www = new WWW(url);
            yield return www;

            if (www.error == null)
            {
                JSONNode jsonDataLoaded = JSON.Parse(www.text);
                Callback.Invoke(jsonDataLoaded, true);
            }
            else
            {
                // The callback gets null and false before the exception ends the coroutine.
                Callback(null, false);
                throw new UnityException("Couldnt load json");
            }
        }

        /// <summary>
        /// Runs synchronously, despite its name; the callback fires before this method returns.
        /// </summary>
        public static void LocalLoadCoroutine(JsonLoadedCallback Callback)
        {
            TextAsset textData = Resources.Load("JSON/AppData") as TextAsset;
            string jsonFile = textData.text;
            Callback(JSON.Parse(jsonFile), true);
        }
    }
}
