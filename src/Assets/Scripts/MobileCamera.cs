/*
 * Shows the device's front camera feed on a plane mesh, refits that plane every frame to the main
 * camera's orthographic view, and captures the top band of the rendered screen into the shared
 * SceneManager.Screenshot texture. Start reads the canvas rect, picks the camera, sizes the plane
 * and then starts playback; setPlaneSize needs the camera texture's width and height, so the
 * camera must be chosen before it runs. TakeScreenshot renders the main camera off-screen and
 * reads back a band whose height follows the plane's y scale, then stops the feed. ApplyEmoticons
 * later stamps every EmoteController sticker onto that stored screenshot, and uploadImgToFb runs
 * it before handing off.
 */
using UnityEngine;
using Assets.Scripts;
using Assets.Scripts.Utils;
using UnityEngine.SocialPlatforms;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts
{
	public class MobileCamera : MonoBehaviour
	{
		public GameObject cameraPlane;
		private float camTextAspect;
		private Rect referenceRect;
		private WebCamTexture cameraTexture;
		private RenderTexture rt;
		/// <summary>
		/// Every front-facing device overwrites the previous choice, so the last one listed wins;
		/// with none, cameraTexture stays null and the show, size and stop steps skip their camera
		/// work. The very large requested size is only a request, and the device supplies a
		/// resolution it supports.
		/// </summary>
		void initializeCamera ()
		{
			WebCamDevice[] useCamera = WebCamTexture.devices;
		
			foreach (WebCamDevice cam in useCamera) {
				if (cam.isFrontFacing) {
					cameraTexture = new WebCamTexture (cam.name, 100000, 100000, 30);
				}
			}
			Debug.Log (cameraTexture);
		
		}

		public void showDeviceCamera ()
		{
			if (cameraTexture != null) {
				cameraTexture.Play ();
				cameraPlane.GetComponent<MeshRenderer> ().material.mainTexture = cameraTexture;
			}
		}
		
		void OnGUI ()
		{}
		
		void Start ()
		{
			referenceRect = GameObject.FindGameObjectWithTag ("MainCanvas").GetComponent<RectTransform> ().rect;

			initializeCamera ();
			setPlaneSize ();
			showDeviceCamera ();
		}

		/// <summary>
		/// The coroutine runs on the persistent SceneManager, so it keeps running after this
		/// object's scene is unloaded.
		/// </summary>
		public void ReturnToMain ()
		{
			SceneManager.instance.StartCoroutine (SceneManager.instance.GotoLevel (3));
		}

		public void PlayBtnSound ()
		{
			SceneManager.instance.PlayBtnSound ();
		}

		/// <summary>
		/// Clamps x before width so the width fits in what is left. Example: a texture 100 wide
		/// with x 80 and width 50 gives width 20. A rect with no area returns null. Fractional
		/// values are truncated by the int casts.
		/// </summary>
		public static Texture2D CropTexture (Texture2D originalTexture, Rect cropRect)
		{
			cropRect.x = Mathf.Clamp (cropRect.x, 0, originalTexture.width);
			cropRect.width = Mathf.Clamp (cropRect.width, 0, originalTexture.width - cropRect.x);
			cropRect.y = Mathf.Clamp (cropRect.y, 0, originalTexture.height);
			cropRect.height = Mathf.Clamp (cropRect.height, 0, originalTexture.height - cropRect.y);
			if (cropRect.height <= 0 || cropRect.width <= 0) {
				return null;
			}
			Texture2D newTexture2D = new Texture2D ((int)cropRect.width, (int)cropRect.height, TextureFormat.RGBA32, false);
			Color[] pix = originalTexture.GetPixels ((int)cropRect.x, (int)cropRect.y, (int)cropRect.width, (int)cropRect.height, 0);
			newTexture2D.SetPixels (pix);
			newTexture2D.Apply ();

			return newTexture2D;
		}
		
		/// <summary>
		/// With the plane's y scale at 1 on a 1920-pixel-tall screen, the band is 960 rows read
		/// from y 960, which is the top half because ReadPixels counts rows from the bottom.
		/// ReadPixels reads the active render texture, so rt must be made active after Render. Both
		/// targets are then cleared so the camera draws to the screen again. With no camera device,
		/// a blank full-screen texture is stored instead and the feed is not stopped.
		/// </summary>
		public void TakeScreenshot ()
		{
			if(WebCamTexture.devices.Length>0){
			RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);
			Camera.main.targetTexture = rt;
			Texture2D screenShot = new Texture2D(Screen.width, (int)(Screen.height * cameraPlane.transform.localScale.y/2), TextureFormat.RGB24, false);
			Camera.main.Render();
			RenderTexture.active = rt;
			screenShot.ReadPixels (new Rect (0,  (Screen.height - (int)(Screen.height * cameraPlane.transform.localScale.y/2)), Screen.width, (int)(Screen.height * cameraPlane.transform.localScale.y/2)), 0, 0);
			screenShot.Apply ();
			
			Camera.main.targetTexture = null;
			RenderTexture.active = null;
			Destroy(rt);
			
			SceneManager.Screenshot = screenShot;
			showScreenshot();
			}else{
				SceneManager.Screenshot= new Texture2D(Screen.width,Screen.height);
			}
		}

		/// <summary>
		/// Writes straight into SceneManager.Screenshot, so TakeScreenshot must have stored a
		/// texture first.
		/// </summary>
		public void ApplyEmoticons(){
			EmoteController[] emotes = (EmoteController[])FindObjectsOfType (typeof(EmoteController));
			for (int i = 0; i < emotes.Length; i++) {
				Rect pos = emotes[i].gameObject.GetComponent<RectTransform>().rect;
				// The rect is local to the sticker; the canvas is in screen pixels and the photo holds the top rows of the screen.
				pos.position += (Vector2)emotes[i].transform.localPosition + new Vector2 (Screen.width / 2, SceneManager.Screenshot.height - Screen.height / 2);
				// The sticker's picture is scaled to the sticker's size, so its pixels fill that block.
				Texture2D sticker = CropTexture (emotes[i].gameObject.GetComponent<Image>().sprite.texture, emotes[i].gameObject.GetComponent<Image>().sprite.rect);
				// SetPixels32 needs exactly width times height pixels, so the sticker is resized
				// to the same truncated sizes used in the next call.
				TextureScale.Point (sticker, (int)pos.width, (int)pos.height);
				SceneManager.Screenshot.SetPixels32((int)pos.x, (int)pos.y, (int)pos.width, (int)pos.height , sticker.GetPixels32());
				// Only the temporary cropped copy is destroyed; the sprite's own texture is left
				// as it is.
				Destroy (sticker);
			}
		}

		void showFileScreenshot(){
			cameraPlane.GetComponent<MeshRenderer> ().material.mainTexture = SceneManager.Screenshot;
		}

		/// <summary>
		/// Stops the live feed only once a screenshot exists and a camera was found.
		/// </summary>
		void showScreenshot ()
		{
			if (SceneManager.Screenshot != null && cameraTexture != null) {
				cameraTexture.Stop ();
				Debug.Log ("asdasd");
			}
		}

		/// <summary>
		/// Runs on every frame from Update, so the plane follows changes to the camera aspect and
		/// the canvas size. aspect times orthographicSize times 2 is the view's visible width.
		/// Example: size 5 and aspect 0.5625 give 5.625 for y, and a 640 by 480 texture then gives
		/// 7.5 for x.
		/// </summary>
		void setPlaneSize ()
		{
			// Without a front camera there is no picture to fit, so the plane keeps its scale.
			Vector3 newScale = cameraTexture == null ? cameraPlane.transform.localScale : new Vector3 ((Camera.main.aspect * Camera.main.orthographicSize * 2) * cameraTexture.width / cameraTexture.height, 
			                               (Camera.main.aspect * Camera.main.orthographicSize * 2), 
			                               1);

			cameraPlane.transform.localScale = newScale;

			referenceRect = GameObject.FindGameObjectWithTag ("MainCanvas").GetComponent<RectTransform> ().rect;

			// Example: an x scale of 7.5 puts the plane at y -2.75.
			cameraPlane.transform.localPosition = new Vector3 (0, (2 - newScale.x) / 2, 1);
			GameObject.Find ("BgLayer").GetComponent<RectTransform> ().SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, referenceRect.height * 0.2f);
			// BgLayer's height is read again after the resize above. Example: a canvas 1000 tall,
			// a BgLayer 200 tall and a button 100 tall give -500 - 200 + 100 + 5 = -595.
			GameObject.Find ("BgLayer").GetComponent<RectTransform> ().localPosition=new Vector3(GameObject.Find ("BgLayer").GetComponent<RectTransform> ().localPosition.x,
			                                                                                     -(referenceRect.height/2)-GameObject.Find ("BgLayer").GetComponent<RectTransform> ().rect.height
			                                                                                     +GameObject.Find ("BtnTomarFoto").GetComponent<RectTransform> ().rect.height+5);
		}

		/// <summary>
		/// Sets each button's world y to two sprite heights above the bottom edge of the view at
		/// -orthographicSize, and then hides BtnAgain, BtnOK and BtnFB.
		/// </summary>
		private void placeButtons(){
			Debug.Log ("asdasd");
			GameObject.Find("BtnTomarFoto").transform.position = new Vector3 (GameObject.Find("BtnTomarFoto").transform.position.x, -Camera.main.orthographicSize+GameObject.Find("BtnTomarFoto").GetComponent<Image>().sprite.bounds.size.y*2);
			GameObject.Find("BtnAgain").transform.position = new Vector3 (GameObject.Find("BtnAgain").transform.position.x, -Camera.main.orthographicSize+GameObject.Find("BtnAgain").GetComponent<Image>().sprite.bounds.size.y*2);
			GameObject.Find("BtnOK").transform.position = new Vector3 (GameObject.Find("BtnOK").transform.position.x, -Camera.main.orthographicSize+GameObject.Find("BtnOK").GetComponent<Image>().sprite.bounds.size.y*2);
			GameObject.Find("BtnAgain").SetActive(false);
			GameObject.Find("BtnOK").SetActive(false);
			GameObject.Find("BtnFB").SetActive(false);

		}

		void Update ()
		{
			setPlaneSize ();
		}

		/// <summary>
		/// The stickers are stamped first, so the stored screenshot already carries them at the
		/// handoff.
		/// </summary>
		public void uploadImgToFb()
	    {
			ApplyEmoticons ();
	        AndroidAppOpener.AndroidGalleryOpener();
	    }
	}
}
