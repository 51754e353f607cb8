// Stand-in for Unity's Texture, Texture2D, RenderTexture, Sprite and WebCamTexture (UnityEngine),
// written for this project: Texture2D keeps real RGBA pixels; PNG/JPG read through StbImageSharp,
// PNG written through StbImageWriteSharp. There is no renderer: ReadPixels reads the active RenderTexture, which stays blank.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, RGB565 = 7 }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        protected int w = 1, h = 1;
        public int width { get { return w; } }
        public int height { get { return h; } }
        public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;
        public TextureFormat format { get; private set; }

        public Texture2D() : this(1, 1) { Fill(new Color32(255, 255, 255, 255)); }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height, format, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear)
        {
            w = width;
            h = height;
            this.format = format;
            pixels = new Color32[w * h];
            name = "";
        }

        void Fill(Color32 c) { for (int i = 0; i < pixels.Length; i++) pixels[i] = c; }

        int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Clamp) { x = Mathf.Clamp(x, 0, w - 1); y = Mathf.Clamp(y, 0, h - 1); }
            else { x = ((x % w) + w) % w; y = ((y % h) + h) % h; }
            return y * w + x;
        }

        public Color GetPixel(int x, int y) { return pixels[Index(x, y)]; }
        public void SetPixel(int x, int y, Color color) { pixels[Index(x, y)] = color; }

        public Color[] GetPixels() { return GetPixels(0, 0, w, h); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] c = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    c[j * blockWidth + i] = pixels[(y + j) * w + x + i];
            return c;
        }
        public void SetPixels(Color[] colors) { SetPixels(0, 0, w, h, colors); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    pixels[(y + j) * w + x + i] = colors[j * blockWidth + i];
        }

        /// <summary>
        /// The body is empty because pixels are read straight from the array; in Unity, Apply
        /// uploads SetPixel changes to the GPU.
        /// </summary>
        public void Apply() { }


        // Copies a block of the screen or active RenderTexture: nothing is drawn, so it is black.
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int x = destX + i, y = destY + j;
                    if (x >= 0 && y >= 0 && x < w && y < h)
                        pixels[y * w + x] = new Color32(0, 0, 0, 255);
                }
        }

        byte[] Bytes(bool alpha)
        {
            int n = alpha ? 4 : 3;
            byte[] b = new byte[w * h * n];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color32 c = pixels[(h - 1 - y) * w + x];
                    int i = (y * w + x) * n;
                    b[i] = c.r; b[i + 1] = c.g; b[i + 2] = c.b;
                    if (alpha) b[i + 3] = c.a;
                }
            return b;
        }

        bool HasAlpha { get { return format != TextureFormat.RGB24 && format != TextureFormat.RGB565; } }

        public byte[] EncodeToPNG()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                bool a = HasAlpha;
                new ImageWriter().WritePng(Bytes(a), w, h, a ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, ms);
                return ms.ToArray();
            }
        }

        // Replaces size and pixels with a decoded PNG/JPG; false (texture unchanged) if it isn't one.
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }
        /// <summary>
        /// markNonReadable is ignored and every decoded image becomes RGBA32; in Unity, true drops
        /// the readable copy, and JPG data is loaded as RGB24.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            ImageResult img;
            try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img == null) return false;
            w = img.Width;
            h = img.Height;
            pixels = new Color32[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int i = (y * w + x) * 4;
                    pixels[(h - 1 - y) * w + x] = new Color32(img.Data[i], img.Data[i + 1], img.Data[i + 2], img.Data[i + 3]);
                }
            format = TextureFormat.RGBA32;
            return true;
        }

        internal override Object CloneAsset()
        {
            Texture2D c = (Texture2D)base.CloneAsset();
            c.pixels = (Color32[])pixels.Clone();
            return c;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public bool useMipMap;
        public bool generateMips;
        public bool isCubemap;

        /// <summary>
        /// depth is ignored; in Unity it sets the bits of the depth buffer.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            w = width;
            h = height;
        }
        // No GPU memory to free.
        public void Release() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        // A blank placeholder: a 1x1 white sprite.
        public Sprite() : this(new Texture2D(), new Rect(0, 0, 1, 1)) { }
        Sprite(Texture2D texture, Rect rect)
        {
            this.texture = texture;
            this.rect = rect;
            name = "";
        }

        /// <summary>
        /// pivot is ignored; Unity keeps it as the sprite's pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite(texture, rect); }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    // No camera on this machine: no devices, and Play starts nothing.
    public class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices { get { return new WebCamDevice[0]; } }
        public string deviceName;

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.deviceName = deviceName;
            // The requested size is ignored and the size stays 16 by 16; Unity reports that size
            // only until the camera delivers its first frame.
            w = 16;
            h = 16;
        }
        public void Play() { Debug.LogWarning("WebCamTexture: no camera device " + deviceName); }
        public void Stop() { }
    }
}
