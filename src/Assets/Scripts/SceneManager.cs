/*
 * A persistent singleton that loads the app configuration JSON, sends the user to the first scene,
 * and holds state that several scenes share. That state covers the loaded AppData, the user ID,
 * the current screenshot and the sounds. Awake keeps the first instance alive across scene loads
 * and destroys any later copy, then starts loading the data. Its callback picks scene 2 when a
 * user ID is saved or there is no internet, and scene 1 otherwise. It also posts sign-up and score
 * forms to the backend, toggles cloud recognition for the chosen mini-game, and passes the
 * screenshot to an Android share chooser.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using Assets.Scripts;
using System.IO;
using UnityEngine.Experimental.Networking;
using System.Collections.Generic;

namespace Assets.Scripts
{
	public class SceneManager : MonoBehaviour
	{
		/// <summary>
		/// LoadAppData moves jsonStatus from Loading to Loaded.
		/// </summary>
		public enum DataPhase
		{
			NonLoaded,
			Loading,
			Loaded}

		;

		/// <summary>
		/// OnAnyGameOptionClick casts button integers to this enum, so they must follow this order:
		/// None is 0, Trivia is 1, and so on up to Link at 5.
		/// </summary>
		public enum MiniGame
		{
			None,
			Trivia, 
			Portrait,
			Neon,
			Memory,
			Link}

		;

		public string VideoToPlay;
		public TextAsset LocalJson;
		public AudioClip BtnSound;
		public bool LoadLocalJson = true;
		public bool InternetAccess = true;
		public MiniGame gameToFind;

		public byte[] FrameData;
		public Vuforia.VuforiaBehaviour Vuforia;
		public Vuforia.CloudRecoBehaviour CloudScanner;
		public DataPhase jsonStatus;

		public static SceneManager instance;
		public static JSONNode AppData;
		public static List<Tween> Tweenings;
		public int UserID;
		public string debugger = "";
		public static int UserTriviaPoints;
		/// <summary>
		/// A static texture that both camera scripts write and the share flow reads.
		/// </summary>
		public static Texture2D Screenshot;

		public AudioClip WinSound;
		public AudioClip LoseSound;

		/// <summary>
		/// ARCamera and CloudRecognition are looked up again on every load of scene 3, because
		/// objects from the previous scene are destroyed while this manager persists.
		/// </summary>
		private void OnLevelWasLoaded (int index)
		{
			if (index == 3) {
				Vuforia = GameObject.Find("ARCamera").GetComponent<Vuforia.VuforiaBehaviour>();
				CloudScanner= GameObject.Find("CloudRecognition").GetComponent<Vuforia.CloudRecoBehaviour>();
			}
		}
						
		/// <summary>
		/// Needs AppData to be loaded and both objects to be present in the current scene.
		/// </summary>
		public void SetVuforiaKeys ()
		{
			GameObject.Find ("ARCamera").GetComponent<Vuforia.VuforiaBehaviour> ().SetAppLicenseKey (AppData ["Vuforia"] ["LicenseKey"].Value);
			GameObject.Find ("CloudRecognition").GetComponent<Vuforia.CloudRecoBehaviour> ().SecretKey = AppData ["Vuforia"] ["SecretKey"].Value;
			GameObject.Find ("CloudRecognition").GetComponent<Vuforia.CloudRecoBehaviour> ().AccessKey = AppData ["Vuforia"] ["AccessKey"].Value;
		}

		/// <summary>
		/// Both coroutines start at once, and the scene change waits only for the end of the frame,
		/// not for the reply. The request carries on because this object survives scene loads.
		/// </summary>
		public void SendSignUpData (WWWForm userData)
		{
			StartCoroutine (sendUserData (userData));
			StartCoroutine (GotoLevel (2));
		}

		/// <summary>
		/// A reply that is not an integer ends the coroutine without storing anything. A saved ID
		/// makes the next launch go straight to scene 2.
		/// </summary>
		public IEnumerator sendUserData (WWWForm userData)
		{
			WWW request = new WWW ("https://backend.example/app/ws/usuarios.php", userData);       // wait for the response
			yield return request;
			int answeredID;
			if (!int.TryParse (request.text, out answeredID))
				yield break;
			Debug.Log (answeredID + "ID HERERASDASD");
			UserID = answeredID;
			PlayerPrefs.SetInt ("UserID", answeredID);
			PlayerPrefs.Save ();
		}

		public IEnumerator sendUserFBData (WWWForm userData)
		{
			WWW request = new WWW ("https://backend.example/app/ws/usuarios.php", userData);       // wait for the response
			yield return request;
			int answeredID;
			if (!int.TryParse (request.text, out answeredID))
				yield break;
			Debug.Log (request.text + "ID HERERASDASD");
			UserID = answeredID;
			PlayerPrefs.SetInt ("UserID", UserID);
			PlayerPrefs.Save ();
		}
		
		void Start ()
		{
			Screen.orientation = ScreenOrientation.Portrait;
		}

		void Update ()
		{
			
		}

		/// <summary>
		/// The clip is replaced on the shared AudioSource, so a new sound cuts off the one playing.
		/// </summary>
		public void PlayBtnSound ()
		{
			instance.GetComponent<AudioSource> ().clip = BtnSound;
			instance.GetComponent<AudioSource> ().Play ();
		}

		/// <summary>
		/// Later copies return before loading, so only the first instance loads data, creates
		/// Tweenings and initialises FB.
		/// </summary>
		void Awake ()
		{
			DontDestroyOnLoad (this.gameObject);

			if (instance) {
				Destroy (this.gameObject);
				return;
			}
			instance = this;

			this.LoadAppData (LoadLocalJson);
			Tweenings = new List<Tween> ();

			InitFB ();
			
		}

		public void PlayWinSound ()
		{
			instance.GetComponent<AudioSource> ().clip = WinSound;
			instance.GetComponent<AudioSource> ().Play ();
					
		}

		public void PlayLoseSound ()
		{
			instance.GetComponent<AudioSource> ().clip = LoseSound;
			instance.GetComponent<AudioSource> ().Play ();
					
		}

		void InitFB ()
		{
			FB.Init (delegate() {
			}, null, null);
		}

		/// <summary>
		/// On failure the callback falls back to the bundled LocalJson, and it records success as
		/// InternetAccess, which also gates score uploads.
		/// </summary>
		private void LoadAppData (bool local)
		{
			this.jsonStatus = DataPhase.Loading;
			JSONParser.JsonLoadedCallback onLoaded = delegate(JSONNode JsonLoaded, bool success) {
					InternetAccess = success;
					if (success) {
						AppData = JsonLoaded;
					} else {

						AppData = JSON.Parse (this.LocalJson.text);
					}
					Time.timeScale = 1;
					this.enabled = true;
					Debug.Log ("ASDASDASDASDASDAS ID ASDASD" + PlayerPrefs.GetInt ("UserID"));
					jsonStatus = DataPhase.Loaded;

					// A saved ID goes to scene 2. With no saved ID, being online goes to scene 1
					// and being offline goes to scene 2.
					if (PlayerPrefs.HasKey ("UserID")) {
						StartCoroutine (GotoLevel (2));
					} else if (InternetAccess) {
						StartCoroutine (GotoLevel (1));
					} else {
						StartCoroutine (GotoLevel (2));
					}
				};
			if (local) {
				JSONParser.LocalLoadCoroutine (onLoaded);
			} else {
				StartCoroutine (JSONParser.ExternalLoadCoroutine ("http://backend.example/app/Json/AppData2.json", onLoaded));
			}
		}

		/// <summary>
		/// The current frame finishes before the load replaces the scene.
		/// </summary>
		public IEnumerator GotoLevel (int index)
		{
			yield return new WaitForEndOfFrame ();
			Application.LoadLevel (index);
		}

		/// <summary>
		/// Works as a toggle. Example: clicking 1 turns scanning on for Trivia, and a second click
		/// of any value turns it off and resets the target to None.
		/// </summary>
		public void OnAnyGameOptionClick (int gameWanted)
		{
			if (CloudScanner.CloudRecoEnabled) {
				CloudScanner.CloudRecoEnabled = false;
				gameToFind = SceneManager.MiniGame.None;
			} else {
				CloudScanner.CloudRecoEnabled = true;
				gameToFind = (SceneManager.MiniGame)gameWanted;
			}
		}
		
		/// <summary>
		/// With no internet access, the points are dropped rather than queued.
		/// </summary>
		public void SendUserPointsAcquired (int pointsToSend, string GameCode)
		{
			if(instance.InternetAccess)
			StartCoroutine (sendUserPointsAcquired (pointsToSend, GameCode));
		}

		private IEnumerator sendUserPointsAcquired (int pointsAcquired, string GameCode)
		{
			WWWForm userPointsData = new WWWForm ();
			userPointsData.AddField ("op", "add");
			// GetInt returns 0 when no user ID has been saved.
			userPointsData.AddField ("id_usuarios", PlayerPrefs.GetInt ("UserID"));
			userPointsData.AddField ("puntaje", pointsAcquired);
			userPointsData.AddField ("juego", GameCode);

			WWW request = new WWW ("http://backend.example/app/ws/ranking.php", userPointsData);       // wait for the response
			yield return request;
			Debug.Log (request.error == null ? "POINTS SENDED" : "POINTS NOT SENT: " + request.error);
		}

		public void OnBtnShareClick (string path="")
	    {
			// A null or destroyed texture counts as false here. An empty path makes the screenshot
			// get written to disk first.
			if (Screenshot) {
				if (path != string.Empty) {
					androidAppChooser ("ACTION_SEND", path);
				} else {
					androidAppChooser ("ACTION_SEND", SaveScreenshotInDisk ());
				}
			}
		}

		/// <summary>
		/// The action is the name of a static field on Intent, such as ACTION_SEND. The file is
		/// attached as a file URI stream, and the MIME type comes from the extension. The chooser
		/// is started from the current Unity activity, so this only runs on Android.
		/// </summary>
		private void androidAppChooser (string action, string URIurl)
		{
					AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
					AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
					intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>(action));
					AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
					AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://"+URIurl);
					intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
					intentObject.Call<AndroidJavaObject>("setType", URIurl.EndsWith (".png") ? "image/png" : "image/jpeg");
					AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
					AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
					currentActivity.Call("startActivity", intentObject);
		}

		private string SaveScreenshotInDisk ()
		{
			byte[] bytes = Screenshot.EncodeToPNG ();
			// The timestamp only goes down to the second, so two saves in the same second write
			// the same file.
			var filePath = Path.Combine (Application.persistentDataPath, "Screenshot" + System.DateTime.Now.ToString ("yyyy-MM-dd-HHmmss") + ".png");
			File.WriteAllBytes (filePath, bytes);
			return filePath;
		}
	}
}
