// Stand-in for UnityEngine's asset types (Texture, Texture2D, Sprite, Material, AudioClip): blank objects that
// keep what is set on them; nothing is drawn or played. A Texture2D keeps its pixels (GetPixel/SetPixel/ReadPixels).
using System;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        internal Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height; this.format = format;
            pixels = new Color[Math.Max(0, width * height)];
        }
        public TextureFormat format { get; }
        /// <summary>
        /// Coordinates outside the texture are always clamped here; Unity clamps or repeats them
        /// according to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) =>
            width == 0 || height == 0 ? Color.clear : pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public void ReadPixels(Rect source, int destX, int destY) { }   // no screen exists: the pixels stay as they are
        public void Apply() { }
        /// <summary>
        /// Gives an empty array, unlike Unity, which returns the texture's pixels encoded as PNG.
        /// </summary>
        public byte[] EncodeToPNG() => new byte[0];
    }

    public sealed class Sprite : Object
    {
        internal Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
    }

    public class Material : Object
    {
        readonly System.Collections.Generic.Dictionary<string, Texture> textures = new System.Collections.Generic.Dictionary<string, Texture>();
        public Material(Material source) { if (source != null) color = source.color; }
        internal Material() { }
        public Color color { get; set; } = Color.white;
        public void SetTexture(string propertyName, Texture value) => textures[propertyName] = value;
        public Texture GetTexture(string propertyName) => textures.TryGetValue(propertyName, out var v) ? v : null;
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { }
        public float length { get; internal set; }
    }
}
