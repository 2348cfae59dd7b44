// Stand-in for the TextureScale helper script: Point resizes a texture in place, nearest neighbour.
using UnityEngine;

public static class TextureScale
{
    public static void Point(Texture2D tex, int newWidth, int newHeight)
    {
        Color32[] source = tex.GetPixels32(), scaled = new Color32[newWidth * newHeight];
        for (int y = 0; y < newHeight; y++)
            for (int x = 0; x < newWidth; x++)
                scaled[y * newWidth + x] = source[(y * tex.height / newHeight) * tex.width + x * tex.width / newWidth];
        tex.Resize(newWidth, newHeight, scaled);
    }
}
