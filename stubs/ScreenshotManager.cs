// Stand-in for the screenshot-to-gallery asset: SaveScreenshot captures the screen at the end of the
// frame, raises OnScreenshotTaken with it, writes the image file in an album folder under
// persistentDataPath and raises OnScreenshotSaved with the file's path.
using System;
using System.Collections;
using System.IO;
using StbImageWriteSharp;
using UnityEngine;

public class ScreenshotManager : MonoBehaviour
{
    public static event Action<Texture2D> OnScreenshotTaken;
    public static event Action<string> OnScreenshotSaved;
    private static ScreenshotManager instance;

    internal static void Reset()
    {
        OnScreenshotTaken = null;
        OnScreenshotSaved = null;
    }

    public static void SaveScreenshot(string fileName, string albumName = "MyScreenshots", string fileType = "jpg")
    {
        if (!instance)
        {
            GameObject host = new GameObject("ScreenshotManager");
            DontDestroyOnLoad(host);
            instance = host.AddComponent<ScreenshotManager>();
        }
        instance.StartCoroutine(Grab(fileName, albumName, fileType));
    }

    private static IEnumerator Grab(string fileName, string albumName, string fileType)
    {
        yield return new WaitForEndOfFrame();
        Texture2D image = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        image.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        image.Apply();
        if (OnScreenshotTaken != null) OnScreenshotTaken(image);

        string folder = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, albumName)).FullName;
        string path = Path.Combine(folder, fileName + DateTime.Now.ToString("_yyyyMMdd_HHmmssfff.") + fileType);
        MemoryStream stream = new MemoryStream();
        if (fileType == "png") new ImageWriter().WritePng(image.TopDownBytes(), image.width, image.height, ColorComponents.RedGreenBlueAlpha, stream);
        else new ImageWriter().WriteJpg(image.TopDownBytes(), image.width, image.height, ColorComponents.RedGreenBlueAlpha, stream, 90);
        File.WriteAllBytes(path, stream.ToArray());
        if (OnScreenshotSaved != null) OnScreenshotSaved(path);
    }
}
