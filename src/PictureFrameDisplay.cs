/*
 * Shows one frame sprite in an Image, stepping forward or back with wraparound and using the
 * vertical or horizontal sprite set by device orientation. currentFrame is the shared index, and
 * Update applies it again each frame so an orientation change shows at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class PictureFrameDisplay : MonoBehaviour {

    public Image ImgFrame;

    public Sprite[] vFramesSprites;
    public Sprite[] hFramesSprites;

    private int currentFrame = 0;
    public string orientation = "v";

    public void Start()
    {
        ShowFrame(currentFrame);
    }
    public void ShowNextFrame()
    {
        currentFrame++;
        // Wraparound uses the vertical array's length, so the horizontal array needs at least that
        // many sprites.
        if (currentFrame == vFramesSprites.Length)
            currentFrame = 0;
        ShowFrame(currentFrame);
    }
    public void ShowPrevFrame()
    {
        currentFrame--;
        if(currentFrame == -1)
            currentFrame = vFramesSprites.Length - 1;
        ShowFrame(currentFrame);
    }

    public void Update()
    {
        // Only LandscapeLeft and Portrait change the setting; any other orientation keeps the last
        // one.
        if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
        {
            orientation = "h";
        }
        else if (Input.deviceOrientation == DeviceOrientation.Portrait)
        {
            orientation = "v";
        }

         ShowFrame(currentFrame);
    }
    private void ShowFrame(int _currentFrame)
    {
        if (orientation == "v")
        {
            ImgFrame.sprite = vFramesSprites[_currentFrame];
        }
        else
        {
            ImgFrame.sprite = hFramesSprites[_currentFrame];
        }
    }
}
