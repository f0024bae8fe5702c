/*
 * Scans every pixel of the source for the bounding box of pixels with alpha above zero, then
 * copies that box into a new texture.
 */
using UnityEngine;

public static class ImageUtils
{
    /// <summary>
    /// Returns a new texture without the fully transparent rows and columns around the image
    /// </summary>
    public static Texture2D CreateTrimed(Texture2D source)
    {
        int width = source.width;
        int height = source.height;
        Color[] pixels = source.GetPixels();

        // The minimums start past the far edge and the maximums at -1, so any visible pixel
        // narrows them, and a maxX still at -1 means none was found.
        int minX = width, maxX = -1, minY = height, maxY = -1;
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                if (pixels[y * width + x].a > 0f)
                {
                    minX = Mathf.Min(minX, x);
                    maxX = Mathf.Max(maxX, x);
                    minY = Mathf.Min(minY, y);
                    maxY = Mathf.Max(maxY, y);
                }
            }
        }

        if (maxX < 0)
        {
            // A fully transparent image comes back as the same texture, not as a copy.
            return source;
        }

        int trimmedWidth = maxX - minX + 1;
        int trimmedHeight = maxY - minY + 1;
        Color[] trimmedPixels = new Color[trimmedWidth * trimmedHeight];
        for (int y = 0; y < trimmedHeight; y++)
        {
            for (int x = 0; x < trimmedWidth; x++)
            {
                // Indexing is row-major, so a box starting at (2,3) in a 10-wide source reads
                // index 32 for its first pixel.
                trimmedPixels[y * trimmedWidth + x] = pixels[(y + minY) * width + x + minX];
            }
        }

        Texture2D trimmed = new Texture2D(trimmedWidth, trimmedHeight);
        trimmed.SetPixels(trimmedPixels);
        trimmed.Apply();
        return trimmed;
    }
}
