/*
 * Drives three photo screens through the scene host. Each test calls Start to reset the scene,
 * builds objects with Obj, Script and Prefab, advances time with Frame or RunFor, and reads
 * results from components, from the shared SceneManager.Screenshot and from the Activities list of
 * intents sent. The first test walks the framed-photo screen from preview through capture and
 * sharing, the second the selfie editor with draggable stickers, and the third the AR portrait
 * screen. Host state such as Cameras, Input.deviceOrientation and Screenshot carries over between
 * the steps of a test, so their order matters.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Scene;
using static Xunit.Assert;
using static UnityEngine.EngineHost;

public class CameraTests
{
    /// <summary>
    /// True when every component's GameObject has activeSelf equal to on; with no components it is
    /// also true, as LINQ All is on an empty sequence.
    /// </summary>
    static bool All(bool on, params Component[] cs) => cs.All(c => c.gameObject.activeSelf == on);

    /// <summary>
    /// Rounds x and y to whole numbers and drops z, so positions and scales compare as short
    /// strings such as "17,0" without float noise; Math.Round rounds halves to even, so 0.5 gives
    /// 0.
    /// </summary>
    static string At(Vector3 v) => Math.Round(v.x) + "," + Math.Round(v.y);

    /// <summary>
    /// Device name, whether it is playing, and the rounded x,y scale of the preview image. For
    /// example, "Front True 1,-1" is the front camera, running, with the image flipped on y.
    /// </summary>
    static string Preview(CamImageDisplay c)
    {
        var t = (WebCamTexture)c.rawImage.texture;
        return t.deviceName + " " + t.isPlaying + " " + At(c.rawImage.transform.localScale);
    }

    [Fact]
    public void PortraitScreenPreviewsFramesCapturesAndShares()
    {
        Start(false);
        // Reused when the screen is rebuilt further down with only a back camera. Every public
        // RectTransform field is filled with an object named after the field, so a new button
        // field needs no change here.
        Action<CamImageDisplay> scene = d =>
        {
            d.rawImage = Obj<RawImage>("Raw");
            d.console = Obj<Text>("Log");
            d.ScreenshotReady = Obj<Image>("Shot");
            foreach (var f in typeof(CamImageDisplay).GetFields().Where(f => f.FieldType == typeof(RectTransform)))
                f.SetValue(d, Obj<RectTransform>(f.Name));
            // Back sits at y 100, and Share and Again are expected to be moved to that same height
            // after the first frame.
            d.Btn_Back.position = new Vector3(60, 100);
        };
        var c = Script("Cam", scene);
        // The v sprites are the portrait frames and the h sprites the landscape ones, going by
        // which set is shown after each orientation change.
        Sprite[] v = Pics(3), h = Pics(3);
        var img = Obj<Image>("Frame");
        var frames = Script<PictureFrameDisplay>("Frames", p => { p.ImgFrame = img; p.vFramesSprites = v; p.hFramesSprites = h; });
        Component[] bar = { c.Btn_PrevFrame, c.Btn_NextFrame, c.Btn_Back, c.Btn_TakePicture, c.Btn_ChangeCamera };
        Component[] shot = { c.ScreenshotReady, c.Btn_AgainTakePicture, c.Btn_Share, c.Logo };
        Frame();
        Equal((100f, 100f), (c.Btn_Share.position.y, c.Btn_AgainTakePicture.position.y));
        True(All(false, shot));
        var front = (WebCamTexture)c.rawImage.texture;
        Equal("Front True 1,-1", Preview(c));
        c.ListenerBtnChangeCamera();
        // Switching cameras selects Back, flips the x scale to -1 and stops the front texture.
        Equal("Back True -1,-1 False", Preview(c) + " " + front.isPlaying);

        Same(v[0], img.sprite);
        // Going back from index 0 wraps round to the last portrait frame, index 2. Next then
        // returns to 0, and that index is kept when the orientation changes the set.
        frames.ShowPrevFrame();
        Same(v[2], img.sprite);
        frames.ShowNextFrame();
        Input.deviceOrientation = DeviceOrientation.LandscapeLeft;
        Frame();
        Same(h[0], img.sprite);
        Input.deviceOrientation = DeviceOrientation.Portrait;
        Frame();
        Same(v[0], img.sprite);

        // Saving hides the whole button bar and shows the logo at once. The screenshot panel
        // appears only after the next frame.
        c.ListenerBtnOnSaveScreenshotPress();
        True(All(false, bar) && All(true, c.Logo));
        Frame();
        True(All(true, shot));
        c.ListenerButtonSharePic();
        Same(c.ScreenshotReady.sprite.texture, SceneManager.Screenshot);
        // No path: a PNG is saved first; no screenshot: nothing is shared.
        SceneManager.instance.OnBtnShareClick();
        SceneManager.Screenshot = null;
        SceneManager.instance.OnBtnShareClick();
        // Each activity becomes "action type extra". The single extra holds a path after a "//",
        // and the file at that path must exist.
        var files = Activities.Select(a => a.action + " " + a.type + " " + a.extras.Values.Single()).ToArray();
        True(files.All(f => f.StartsWith("android.intent.action.SEND image/") && File.Exists(f.Split("//")[1])));
        // Two intents are expected: first a JPEG from ListenerButtonSharePic, then the PNG that
        // OnBtnShareClick saved in persistentDataPath. The call made with a null screenshot adds
        // none.
        Equal("image/jpeg.jpeg image/png.png " + Application.persistentDataPath, string.Join(" ", files.Select(f => f.Split(' ')[1] + Path.GetExtension(f))) + " " + Path.GetDirectoryName(files[1].Split("//")[1]));

        c.ListenerButtonTakeAnotherPic();
        True(All(true, bar) && All(false, shot));
        // With the camera script disabled, a screenshot saved by other code must not bring up its
        // screenshot panel.
        c.enabled = false;
        ScreenshotManager.SaveScreenshot("other");
        Frame();
        True(All(false, shot));
        c.ListenerButtonReturnToMain();
        Frame();
        // Returning stops the back camera, keeps its flipped scale and loads level 3.
        Equal("Back False -1,-1 3", Preview(c) + " " + Application.loadedLevel);
        // No front camera: nothing is previewed, and Back still returns.
        Start(false);
        Cameras.RemoveAt(1);
        c = Script("Cam", scene);
        Frame();
        c.ListenerButtonReturnToMain();
        Frame();
        Equal(3, Application.loadedLevel);
    }

    [Fact]
    public void SelfieScreenEditsStickersAndStampsThemIntoThePhoto()
    {
        // The screen is 2 units high; MainCanvas is in pixels.
        Start(false);
        var cam = Obj<Camera>("Main");
        cam.tag = "MainCamera";
        cam.orthographicSize = 1;
        var canvas = Obj<RectTransform>("Canvas");
        canvas.tag = "MainCanvas";
        canvas.sizeDelta = new Vector2(720, 1280);
        // 1/640 scale: the 1280-pixel canvas spans 1280 × 0.0015625 = 2 units, the full height of
        // the orthographic camera.
        canvas.localScale = Vector3.one * .0015625f;
        var bg = Obj<RectTransform>("BgLayer", canvas.gameObject);
        bg.sizeDelta = new Vector2(720, 256);
        Obj("BtnTomarFoto", canvas.gameObject);
        var fb = Obj<Button>("BtnFB", canvas.gameObject);
        fb.interactable = false;
        var edit = Script<SelfieSceneScript>("Selfie", s => { });
        edit.StartEdition();
        // Halfway through the tween the FB button has moved to x 17 and is still disabled. At 1.1
        // s it has reached 33, is interactable and no tweenings are left.
        RunFor(0.5f);
        Equal(("17,0", false), (At(fb.transform.localPosition), fb.interactable));
        RunFor(0.6f);
        Equal(("33,0", true, 0), (At(fb.transform.localPosition), fb.interactable, edit.tweenings.Count));
        edit.EnableEmoticons();
        // EnableEmoticons moves BgLayer to -640, half the canvas height below its centre.
        Equal(-640, bg.localPosition.y);

        var sticker = Prefab("Emote", typeof(Image), typeof(EmoteController), typeof(CircleCollider2D), typeof(CircleCollider2D));
        var button = Prefab("Btn", typeof(Image), typeof(Button), typeof(EmoteGenerator));
        button.GetComponent<EmoteGenerator>().clone = sticker;
        ((RectTransform)button.transform).sizeDelta = new Vector2(80, 80);
        var pics = Pics(3, 40);
        var palette = Script<EmotesLoader>("Palette", l =>
        {
            l.Emotes = pics;
            l.EmotePrefab = button;
            var g = l.gameObject.AddComponent<HorizontalLayoutGroup>();
            g.spacing = 10;
            g.padding.left = g.padding.right = 5;
        }, bg.gameObject).transform;
        Frame();
        Equal(pics, palette.Cast<Transform>().Select(t => t.GetComponent<Image>().sprite));
        // Three 80-pixel buttons, two 10-pixel gaps and 5 pixels of padding on each side: 240 + 20
        // + 10 = 270.
        Equal(270, ((RectTransform)palette).rect.width);

        var b = palette.GetChild(0);
        // Each drag from the palette button spawns a sticker. The one dropped at y 40, over
        // BgLayer, is gone, so two remain.
        Drag(b.gameObject, new Vector2(360, 640), new Vector2(460, 1000));
        Drag(b.gameObject, new Vector2(360, 640), new Vector2(360, 40));
        Drag(b.gameObject, new Vector2(360, 640), new Vector2(260, 900));
        Frame();
        var stickers = UnityEngine.Object.FindObjectsOfType<EmoteController>();
        EmoteController s = stickers[0], other = stickers[1];
        var t = (RectTransform)s.transform;
        // The drop at screen (460, 1000) becomes canvas-local (100, 360), measured from the canvas
        // centre at (360, 640).
        Equal((2, canvas, pics[0], "80,80 100,360"), (stickers.Length, t.parent, s.GetComponent<Image>().sprite, At(t.sizeDelta) + " " + At(t.localPosition)));
        // The palette button stays in place as child 0 of three, so dragging clones the sticker
        // and never moves the button.
        Equal((palette, 0, 3), (b.parent, b.GetSiblingIndex(), palette.childCount));

        // Pressed outside the first collider: turns and scales.
        Drag(s.gameObject, new Vector2(505, 1000), new Vector2(505, 1050));
        Equal(("8.8", 2f), (t.localEulerAngles.z.ToString("0.0"), t.localScale.x));
        // Pressed on it, held over BgLayer a frame, released.
        var d = new PointerEventData { pressPosition = new Vector2(460, 1000) };
        s.OnBeginDrag(d);
        // While one sticker is dragged, the other sticker's controller is disabled.
        False(other.enabled);
        d.position = Input.mousePosition = new Vector2(300, 60);
        s.OnDrag(d);
        Frame();
        // Screen (300, 60) is local (-60, -580). Over BgLayer the sticker is shown at half alpha.
        Equal(("-60,-580", 0.5f), (At(t.localPosition), s.GetComponent<Image>().color.a));
        s.OnEndDrag(d);
        Frame();
        // !s is true once the sticker is destroyed, through Unity's null check for destroyed
        // objects; releasing it over BgLayer deletes it and enables the other sticker again.
        True(other.enabled && !s);

        var m = Script<MobileCamera>("Cam", c => c.cameraPlane = Obj("Plane", null, typeof(MeshRenderer)));
        Frame();
        var plane = m.cameraPlane.transform.localScale;
        var tex = (WebCamTexture)m.cameraPlane.GetComponent<MeshRenderer>().material.mainTexture;
        // The camera plane is scaled to the texture's 640:480 shape, and BgLayer is moved further
        // down while keeping its 256 height.
        Equal(("Front", true, 640f / 480, "0,-791 256"), (tex.deviceName, tex.isPlaying, plane.x / plane.y, At(bg.localPosition) + " " + bg.rect.height));
        m.TakeScreenshot();
        var shot = SceneManager.Screenshot;
        // The photo is a 720-square crop of the 720×1280 screen, and taking it stops the camera.
        Equal((720, 720, false), (shot.width, shot.height, tex.isPlaying));
        m.uploadImgToFb();
        // The photo holds screen rows 560 and up: the sticker at screen (260, 900) is at (260, 340).
        True(shot.GetPixels(220, 300, 80, 80).All(p => p.r == 1));
        Equal("android.intent.action.VIEW image/*", Activities.Select(a => a.action + " " + a.type).Single());
        // Only a back camera: the plane keeps its size and the photo is taken.
        Cameras.RemoveAt(1);
        var back = Script<MobileCamera>("Back", c => c.cameraPlane = Obj("Plane", null, typeof(MeshRenderer)));
        Frame();
        back.TakeScreenshot();
        // With only a back camera, taking the photo must not log a NullReferenceException.
        DoesNotContain(Log, l => l.StartsWith("NullReference"));
        Cameras.Clear();
        m.TakeScreenshot();
        // With no camera at all, the screenshot keeps the full 720×1280 screen.
        Equal((720, 1280), (SceneManager.Screenshot.width, SceneManager.Screenshot.height));
        m.ReturnToMain();
        Frame();
        Equal(3, Application.loadedLevel);
        // A 4×4 texture with a single marked pixel at (3, 3).
        var src = new Texture2D(4, 4);
        src.SetPixels32(3, 3, 1, 1, new[] { new Color32(9, 0, 0, 0) });
        foreach (var crop in new Func<Texture2D, Rect, Texture2D>[] { MobileCamera.CropTexture, MobileCameraController.CropTexture })
        {
            var part = crop(src, new Rect(2, 2, 10, 10));
            // A rect running past the edge is clipped to 2×2, and the marked pixel ends up at
            // index 3 (row 1, column 1). A rect starting at x 5 lies wholly outside and gives
            // null. Both croppers must agree.
            True(part.width == 2 && part.height == 2 && part.GetPixels32()[3].r == 9 && crop(src, new Rect(5, 0, 2, 2)) == null);
        }
    }

    [Fact]
    public void ArPortraitTakesTheFramedPhoto()
    {
        Start(false);
        var ar = Obj("ARCamera", null, typeof(Camera), typeof(Vuforia.VuforiaBehaviour));
        ar.tag = "MainCamera";
        // The first frame is opaque on its left half only.
        var p = new[] { Picture(2, 1, new Color(1, 1, 1, 0)), Picture(2, 2, Color.white) };
        p[0].texture.SetPixels32(0, 0, 1, 1, new[] { new Color32(255, 255, 255, 255) });
        // The order fixes the indexes used below: 0 is take, 1 to 4 are share, next, prev and
        // return, 5 is Again, 6 is the frame and 7 is the display.
        string[] names = { "TakeScreenshotButton", "ShareButton", "NextPortrait", "PrevPortrait", "Return", "Again", "FrameWork", "ScreenshotDisplay" };
        var m = Script<MobileCameraController>("AR", c =>
        {
            c.Portraits = p;
            foreach (var n in names)
                Obj(n, c.gameObject, typeof(Image), typeof(Button));
            var fw = c.transform.Find("FrameWork").gameObject;
            Obj("bg1", fw);
            Obj("bg2", fw);
        });
        var parts = names.Select(n => m.transform.Find(n).GetComponent<Image>()).ToArray();
        Image frame = parts[6], display = parts[7];
        // The AR camera's license key must come from the Vuforia entry of AppData.
        Equal(SceneManager.AppData["Vuforia"]["LicenseKey"].Value, ar.GetComponent<Vuforia.VuforiaBehaviour>().AppLicenseKey);
        True(All(false, parts[5]));
        Frame();
        Equal((false, p[0]), (display.enabled, frame.sprite));
        m.PrevPortrait();
        Same(p[1], frame.sprite);
        m.NextPortrait();
        Same(p[0], frame.sprite);

        Click(parts[0].gameObject);
        // Clicking take hides the first five buttons at once, before the photo is made on the next
        // frame.
        True(All(false, parts.Take(5).ToArray()));
        Frame();
        var shot = SceneManager.Screenshot;
        // Only the opaque left half of the first frame is kept, so the photo is 720 / 2 = 360
        // wide. It is shown in the display, and the frame image is hidden.
        Equal((360, 1280, shot, true, false), (shot.width, shot.height, display.sprite.texture, display.enabled, frame.enabled));
        Equal((255, 0), (shot.GetPixels32()[0].g, shot.GetPixels32()[359].g));
        True(All(true, parts.Skip(1).Take(5).ToArray()));
        m.OnAgainClick();
        // Again brings back the frame and the take button and hides the displayed photo.
        True(frame.enabled && !display.enabled && All(true, parts[0]));
        m.ReturnToMenu();
        Frame();
        Equal(3, Application.loadedLevel);
    }
}
