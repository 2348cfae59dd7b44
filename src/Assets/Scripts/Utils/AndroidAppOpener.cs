using UnityEngine;

namespace Assets.Scripts.Utils
{
	/// <summary>
	/// Opens the phone's apps through Android intents.
	/// </summary>
	public static class AndroidAppOpener
	{
		public static void AndroidGalleryOpener ()
		{
			AndroidJavaClass intentClass = new AndroidJavaClass ("android.content.Intent");
			AndroidJavaObject intentObject = new AndroidJavaObject ("android.content.Intent");
			// setAction and setType return the intent itself, which is why they are called with an
			// object result that is then dropped.
			intentObject.Call<AndroidJavaObject> ("setAction", intentClass.GetStatic<string> ("ACTION_VIEW"));
			intentObject.Call<AndroidJavaObject> ("setType", "image/*");
			AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			// This runs only on Android, where Unity's player class and its current activity
			// exist.
			unity.GetStatic<AndroidJavaObject> ("currentActivity").Call ("startActivity", intentObject);
		}
	}
}
