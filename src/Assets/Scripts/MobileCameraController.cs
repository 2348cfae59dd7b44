/*
 * Runs a framed-portrait photo screen. It hides the controls, grabs the middle half of the screen
 * at the end of the frame, and blends the selected frame sprite over the result. That result is
 * stored in SceneManager.Screenshot for display and sharing. Awake sets the Vuforia license key
 * from the loaded app data and caches the child objects the other methods use, so it must run
 * before Start wires the capture button. The Portraits array is cycled with wrap-around to choose
 * the frame, and Again brings the capture button back.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Assets.Scripts;

namespace Assets.Scripts
{
	public class MobileCameraController : MonoBehaviour {
		
		private RenderTexture utilRenderTexture;
		
		public bool OnlyFrontCamera = true;
		
		private GameObject BG1;
		private GameObject BG2;
		private GameObject frameWork;
		private GameObject shareButton;
		private GameObject takeScreenshotButton;
		
		private GameObject nextP;
		private GameObject prevP;
		private GameObject Return;
		private GameObject Again;
		
		public Sprite[] Portraits;
		
		/// <summary>
		/// Index into Portraits. It starts at 0 and is kept inside the array's bounds by
		/// NextPortrait and PrevPortrait, so Start needs at least one portrait.
		/// </summary>
		private int currentPotrait;
		
		private GameObject screenshotDisplay;
		

		private void setClickEvents(){
			takeScreenshotButton.GetComponent<UnityEngine.UI.Button> ().onClick.AddListener (TakeScreenshot);
		}

		/// <summary>
		/// SceneManager.AppData must already be loaded, because this indexes it by key.
		/// </summary>
		void Awake () {
			Time.timeScale =0;
			
			GameObject.Find ("ARCamera").GetComponent<Vuforia.VuforiaBehaviour> ().SetAppLicenseKey (SceneManager.AppData["Vuforia"]["LicenseKey"].Value);
			Time.timeScale= 1;
			
			// Each lookup reads .gameObject from the found child, so a missing child throws here.
			BG1 = 					this.transform.FindChild ("FrameWork").FindChild ("bg1").gameObject;
			BG2 = 					this.transform.FindChild ("FrameWork").FindChild ("bg2").gameObject;
			frameWork = 			this.transform.FindChild ("FrameWork").gameObject;
			shareButton = 			this.transform.FindChild ("ShareButton").gameObject;
			takeScreenshotButton =	this.transform.FindChild ("TakeScreenshotButton").gameObject;
			screenshotDisplay =		this.transform.FindChild ("ScreenshotDisplay").gameObject;
			nextP =					this.transform.FindChild ("NextPortrait").gameObject;
			prevP =					this.transform.FindChild ("PrevPortrait").gameObject;
			Return =				this.transform.Find ("Return").gameObject;
			Again =					this.transform.Find ("Again").gameObject;
			Again.SetActive (false);
		}

		/// <summary>
		/// A new sprite covering the whole screenshot, pivoted at its centre, is built on every
		/// call.
		/// </summary>
		private void ShowScreenshot(){
			frameWork.GetComponent<UnityEngine.UI.Image> ().enabled = false;
			screenshotDisplay.GetComponent<UnityEngine.UI.Image> ().enabled = true;
			screenshotDisplay.GetComponent<UnityEngine.UI.Image> ().sprite = Sprite.Create (SceneManager.Screenshot, new Rect (0, 0, SceneManager.Screenshot.width, SceneManager.Screenshot.height), new Vector2 (0.5f, 0.5f));
			
		}

		private void HideScreenshot(){
			screenshotDisplay.GetComponent<UnityEngine.UI.Image> ().enabled = false;
			frameWork.GetComponent<UnityEngine.UI.Image> ().enabled = true;
		}

		// Use this for initialization
		void Start () {
			HideScreenshot ();
			SetQuadsSizes();
			setClickEvents ();
			this.transform.FindChild ("FrameWork").GetComponent<UnityEngine.UI.Image>().sprite = Portraits [currentPotrait];
		}
		
		void Update () {
			SetQuadsSizes ();
		}

		/// <summary>
		/// Only logs the rect width and the screen height; nothing is resized.
		/// </summary>
		void SetQuadsSizes()
		{
			Debug.Log (GetComponent<RectTransform> ().rect.width);
			Debug.Log ( "asdasdasdasdasdasd"+Screen.height);
		}

		/// <summary>
		/// Behaves like MobileCamera.CropTexture: it clamps the rect into the texture and returns
		/// null when no area is left.
		/// </summary>
		public static Texture2D CropTexture (Texture2D originalTexture, Rect cropRect)
		{
			cropRect.x = Mathf.Clamp (cropRect.x, 0, originalTexture.width);
			cropRect.width = Mathf.Clamp (cropRect.width, 0, originalTexture.width - cropRect.x);
			cropRect.y = Mathf.Clamp (cropRect.y, 0, originalTexture.height);
			cropRect.height = Mathf.Clamp (cropRect.height, 0, originalTexture.height - cropRect.y);
			if (cropRect.width <= 0 || cropRect.height <= 0) {
				return null;
			}
			Texture2D cropped = new Texture2D ((int)cropRect.width, (int)cropRect.height, TextureFormat.RGBA32, false);
			cropped.SetPixels (originalTexture.GetPixels ((int)cropRect.x, (int)cropRect.y, (int)cropRect.width, (int)cropRect.height, 0));
			cropped.Apply ();
			return cropped;
		}

		/// <summary>
		/// The controls are hidden before the coroutine is started, so they are already gone in the
		/// frame it grabs.
		/// </summary>
		public void TakeScreenshot () {
			takeScreenshotButton.SetActive (false);
			shareButton.SetActive (false);
			prevP.SetActive (false);
			nextP.SetActive (false);
			Return.SetActive (false);
			StartCoroutine (takeScreenshot ());
		}


		public void OnAgainClick (){
			HideScreenshot ();
			takeScreenshotButton.SetActive (true);
		}

		
		private IEnumerator takeScreenshot(){
			// Reading the screen buffer is only valid after the frame has been drawn.
			yield return new WaitForEndOfFrame ();
			Texture2D screenshotTaked = new Texture2D (
				(int)(Screen.width * 0.5f), 
				Screen.height, 
				TextureFormat.ARGB32, 
				false 
				);
			// Example: on a 1080 by 1920 screen this reads from x 270 with width 540 at full
			// height, which is the central half.
			screenshotTaked.ReadPixels(new Rect(Screen.width * 0.25f, 0,Screen.width * 0.5f, Screen.height), 0, 0);
			screenshotTaked.Apply ();

				Debug.Log (Camera.current);
				Camera.main.targetTexture = null;
				RenderTexture.active = null;


				// The whole frame texture is copied because TextureScale.Point resizes the texture
				// it is given, and the sprite's own texture must stay intact.
				Texture2D frameTexture = new Texture2D (frameWork.GetComponent<Image> ().sprite.texture.width, frameWork.GetComponent<Image> ().sprite.texture.height, TextureFormat.ARGB32, false);
				frameTexture.SetPixels (frameWork.GetComponent<Image> ().sprite.texture.GetPixels ());
				frameTexture.Apply ();
				// Matching sizes let the photo and frame arrays line up index by index in the loop
				// below.
				TextureScale.Point (frameTexture, screenshotTaked.width, screenshotTaked.height);
				// The frame goes over the photo: where the frame is transparent the photo shows.
				Color[] photo = screenshotTaked.GetPixels (), framePixels = frameTexture.GetPixels ();
				for (int i = 0; i < photo.Length; i++)
					photo[i] = Color.Lerp (photo[i], framePixels[i], framePixels[i].a);
				screenshotTaked.SetPixels (photo);
				screenshotTaked.Apply ();
				Destroy (frameTexture);

				// SceneManager.OnBtnShareClick shares this texture later.
				SceneManager.Screenshot = screenshotTaked;
				ShowScreenshot ();
				Again.SetActive (true);

				shareButton.SetActive (true);
				prevP.SetActive (true);
				nextP.SetActive (true);
				Return.SetActive (true);
		}
		
		/// <summary>
		/// Example with three portraits: index 2 steps to 3 and wraps to 0.
		/// </summary>
		public void NextPortrait(){
			currentPotrait++;
			if (currentPotrait >= Portraits.Length) {
				currentPotrait = 0;		
			}
			this.transform.FindChild ("FrameWork").GetComponent<UnityEngine.UI.Image>().sprite = Portraits [currentPotrait];
		}
		
		/// <summary>
		/// Index 0 steps to -1 and wraps to the last index.
		/// </summary>
		public void PrevPortrait(){
			currentPotrait--;
			if (currentPotrait < 0) {
				currentPotrait = Portraits.Length-1;		
			}
			this.transform.FindChild ("FrameWork").GetComponent<UnityEngine.UI.Image>().sprite = Portraits [currentPotrait];
		}

		public void ReturnToMenu(){
			SceneManager.instance.StartCoroutine (SceneManager.instance.GotoLevel (3));
		}
	}
}
