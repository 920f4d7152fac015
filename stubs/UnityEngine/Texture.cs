// Stand-in for the Unity engine (UnityEngine): textures, materials, renderers and sprites. A Texture2D
// keeps its pixels for real (Get/SetPixels, rows from the bottom); render textures and renderers draw
// nothing and only keep what they are given.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32, RGBA32 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        readonly Color[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        /// <summary>The pixel at (x, y), the texture repeating past its edges.</summary>
        public Color GetPixel(int x, int y) { return _pixels[((y % height) + height) % height * width + ((x % width) + width) % width]; }

        /// <summary>The block's pixels, row after row from its bottom row.</summary>
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(_pixels, (y + j) * width + x, block, j * blockWidth, blockWidth);
            return block;
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(colors, j * blockWidth, _pixels, (y + j) * width + x, blockWidth);
        }

        public void Apply() { }

        /// <summary>Reads the active render texture, where nothing is drawn: the pixels stay.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Sprite : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        internal Material() { }
        public Texture GetTexture(string name) { return _textures.TryGetValue(name, out Texture t) ? t : null; }
        public void SetTexture(string name, Texture value) { _textures[name] = value; }
    }

    /// <summary>One material, shared and own alike.</summary>
    public class Renderer : Component
    {
        Material _material = new Material();
        public Material material { get { return _material; } set { _material = value; } }
        public Material sharedMaterial { get { return _material; } set { _material = value; } }

        /// <summary>World box of what is drawn, as the host sets it.</summary>
        public Bounds bounds { get; set; }
    }
}
