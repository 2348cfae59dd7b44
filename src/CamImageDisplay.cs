/*
 * Shows a live camera preview in a RawImage and runs a capture-and-share screen around it. Start
 * lines up the retake and share buttons with the back button, hides them, and opens the front
 * camera through the camera toggle. Pressing capture hides the capture controls, shows the logo
 * and asks ScreenshotManager to save a JPEG. Its taken event shows the image as a sprite, and its
 * saved event stores the path and reveals retake and share. Share passes the texture and path to
 * SceneManager, retake restores the capture controls, and the two events are subscribed only while
 * the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using MaterialUI;
using Assets.Scripts;

public class CamImageDisplay : MonoBehaviour
{
    WebCamTexture webCamTexture;
    public RawImage rawImage;
    public bool hideGUI = false;
    public Text console;
    public Image ScreenshotReady;

    string screenShotPath = string.Empty;

    public RectTransform Btn_PrevFrame;
    public RectTransform Btn_NextFrame;
    public RectTransform Btn_AgainTakePicture;
    public RectTransform Btn_Back;
    public RectTransform Btn_Share;
    public RectTransform Btn_TakePicture;
    public RectTransform Btn_ChangeCamera;
    public RectTransform Logo;

    /// <summary>
    /// Set by ScreenshotTaken and read by ListenerButtonSharePic; it stays null until the first
    /// taken event arrives.
    /// </summary>
    Texture2D screenshotTexture2D;

    void Awake()
    {
        Screen.orientation = ScreenOrientation.Portrait;
    }

    void Start()
    {
        // Only y changes, so retake and share sit at the back button's height and keep their own
        // x.
        Btn_AgainTakePicture.position = new Vector2(Btn_AgainTakePicture.position.x, Btn_Back.position.y);
        Btn_Share.position = new Vector2(Btn_Share.position.x, Btn_Back.position.y);

        Btn_AgainTakePicture.gameObject.SetActive(false);
        Btn_Share.gameObject.SetActive(false);
        ScreenshotReady.gameObject.SetActive(false);
        Logo.gameObject.SetActive(false);

        ListenerBtnChangeCamera();
    }

    /// <summary>
    /// Starts false so that the first call, from Start, flips it to true and opens a front-facing
    /// camera.
    /// </summary>
    bool cameraSwitch = false;
    /// <summary>
    /// Each call flips cameraSwitch and stops the current texture. When the flag is true, a texture
    /// is opened for each front-facing device. When it is false, a new texture with no deviceName
    /// is created, which Unity opens on its default device.
    /// </summary>
    public void ListenerBtnChangeCamera()
    {

        cameraSwitch = !cameraSwitch;
        if (webCamTexture != null)
            webCamTexture.Stop();

        if (cameraSwitch)
        {
            WebCamDevice[] devices = WebCamTexture.devices;
            foreach (WebCamDevice camera in devices)
            {
                // With several front-facing devices, each is started in turn, the one before it is
                // stopped, and the last one stays shown. With none, nothing new is started and the
                // preview stays stopped.
                if (camera.isFrontFacing)
                {
                    if (webCamTexture != null)
                        webCamTexture.Stop();
                    // The requested size is the screen size in pixels, for example 1080 by 1920 in
                    // portrait.
                    webCamTexture = new WebCamTexture(Screen.width, Screen.height);
                    webCamTexture.deviceName = camera.name;
                    rawImage.texture = webCamTexture;
                    // The front preview is flipped on y only, while the other branch flips both
                    // axes.
                    rawImage.transform.localScale = new Vector3(1f, -1f, 1f);
                    webCamTexture.Play();
                }
            }
        }
        else
        {

            // Replaces the texture that was stopped at the top of this method.
            webCamTexture = new WebCamTexture(Screen.width, Screen.height);
            rawImage.texture = webCamTexture;
            rawImage.transform.localScale = new Vector3(-1f, -1f, 1f);
            webCamTexture.Play();
        }

    }

    public void ListenerBtnOnSaveScreenshotPress()
    {
        Btn_PrevFrame.gameObject.SetActive(false);
        Btn_NextFrame.gameObject.SetActive(false);
        Btn_Back.gameObject.SetActive(false);
        Btn_TakePicture.gameObject.SetActive(false);
        Btn_ChangeCamera.gameObject.SetActive(false);
        Logo.gameObject.SetActive(true);

        // Results arrive later through OnScreenshotTaken and OnScreenshotSaved. The controls
        // hidden above stay hidden until the retake handler restores them.
        ScreenshotManager.SaveScreenshot("VelrovikCollege", "screenshot", "jpeg");
    }

    

    private void ScreenshotTaken(Texture2D image)
    {
        console.text += "\nScreenshot has been taken and is now saving...";
        // The sprite spans the whole image, with its pivot at the centre.
        ScreenshotReady.sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f));
        // A white colour shows the sprite untinted.
        ScreenshotReady.color = Color.white;
        ScreenshotReady.gameObject.SetActive(true);
        screenshotTexture2D = image;
    }

    private void ScreenshotSaved(string path)
    {
        console.text += "\nScreenshot finished saving to " + path;
        screenShotPath = path;
        Btn_AgainTakePicture.gameObject.SetActive(true);
        Btn_Share.gameObject.SetActive(true);
    }

    void OnEnable()
    {
        // Paired with the removals in OnDisable, so a disabled screen gets no capture events.
        ScreenshotManager.OnScreenshotTaken += ScreenshotTaken;
        ScreenshotManager.OnScreenshotSaved += ScreenshotSaved;
    }

    void OnDisable()
    {
        ScreenshotManager.OnScreenshotTaken -= ScreenshotTaken;
        ScreenshotManager.OnScreenshotSaved -= ScreenshotSaved;
    }

    public void ListenerButtonSharePic()
    {
        Debug.Log("PROGRAMAR COMPARTIR FOTO");
        // Set on the static field before the share call, so the receiver can read the captured
        // texture.
        SceneManager.Screenshot = screenshotTexture2D;
       SceneManager.instance.OnBtnShareClick(screenShotPath);
    }

    /// <summary>
    /// Undoes the capture press and hides the captured image. The camera was never stopped, so the
    /// live preview shows again.
    /// </summary>
    public void ListenerButtonTakeAnotherPic()
    {
        Debug.Log("***TOMAR OTRA FOTO");

        Logo.gameObject.SetActive(false);
        Btn_AgainTakePicture.gameObject.SetActive(false);
        Btn_Share.gameObject.SetActive(false);
        Btn_PrevFrame.gameObject.SetActive(true);
        Btn_NextFrame.gameObject.SetActive(true);
        Btn_Back.gameObject.SetActive(true);
        Btn_TakePicture.gameObject.SetActive(true);
        Btn_ChangeCamera.gameObject.SetActive(true);
        Logo.gameObject.SetActive(false);
        ScreenshotReady.gameObject.SetActive(false);



    }

    public void ListenerButtonReturnToMain()
    {
        // The camera, if one was opened, is released before the scene change starts.
        if (webCamTexture != null)
            webCamTexture.Stop();
        // The coroutine runs on SceneManager's instance rather than on this component.
        SceneManager.instance.StartCoroutine(SceneManager.instance.GotoLevel(3));
    }
}
