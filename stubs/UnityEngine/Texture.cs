// Stand-in for UnityEngine's textures and asset bundles. Texture2D keeps RGBA pixels and writes real
// PNG files; a loaded PNG gives only its size (from IHDR), as nothing reads its pixels. RenderTexture
// is blank: there is no renderer, so ReadPixels reads transparent black. An AssetBundle is a zip file
// whose entries are laid out as the Resources folder is (Num/0.png, Panel/X.prefab.txt, ...);
// assets are loaded by name without extension, as Resources.Load does.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        Color32[] m_pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        /// <summary>
        /// format and mipChain are ignored, so pixels are always kept and encoded as RGBA.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            Resize(width, height);
        }

        void Resize(int w, int h)
        {
            base.width = w;
            base.height = h;
            m_pixels = new Color32[w * h];
        }

        /// <summary>
        /// Does nothing here, while Unity's Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        /// <summary>Reads the active RenderTexture: blank, as nothing is rendered.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height && y + destY < height; y++)
            {
                for (int x = 0; x < (int)source.width && x + destX < width; x++)
                {
                    m_pixels[(y + destY) * width + x + destX] = new Color32(0, 0, 0, 0);
                }
            }
        }

        /// <summary>
        /// Only the size is taken from the data and the pixels are left blank, while Unity decodes
        /// them; Unity also accepts JPG, where this returns false for anything but PNG.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!Png.ReadSize(data, out w, out h))
            {
                return false;
            }
            Resize(w, h);
            return true;
        }

        public byte[] EncodeToPNG() { return Png.Encode(m_pixels, width, height); }
    }

    public sealed class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { rect = rect, name = texture.name };
        }
    }

    public sealed class Material : Object
    {
    }

    public sealed class AssetBundle : Object
    {
        string m_dir;
        readonly Dictionary<string, Object> m_cache = new Dictionary<string, Object>();

        /// <summary>Unpacks the zip into a folder of its own and serves its entries as assets.</summary>
        static AssetBundle Open(byte[] zip, string name)
        {
            try
            {
                string dir = Path.Combine(Path.GetTempPath(), "assetbundles", Guid.NewGuid().ToString("N"));
                using (ZipArchive archive = new ZipArchive(new MemoryStream(zip)))
                {
                    archive.ExtractToDirectory(dir);
                }
                AssetBundle b = new AssetBundle { m_dir = dir, name = name };
                return b;
            }
            catch (InvalidDataException)
            {
                Debug.LogError("Unable to read header from archive file: " + name);
                return null;
            }
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return Open(File.ReadAllBytes(path), Path.GetFileName(path));
        }

        public static AssetBundle LoadFromMemory(byte[] data) { return data == null ? null : Open(data, "memory"); }

        public T LoadAsset<T>(string name) where T : Object { return Resources.LoadFrom(m_dir, name, typeof(T), m_cache) as T; }
        public void Unload(bool unloadAllLoadedObjects)
        {
            // unloadAllLoadedObjects is ignored, so assets already loaded are never destroyed
            // here, while Unity destroys them when it is true.
            m_cache.Clear();
            try
            {
                Directory.Delete(m_dir, true);
            }
            catch (IOException)
            {
            }
            m_destroyed = true;
        }

    }

    /// <summary>PNG reading and writing (zlib through System.IO.Compression).</summary>
    internal static class Png
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public static byte[] Encode(Color32[] px, int w, int h)
        {
            MemoryStream raw = new MemoryStream();
            for (int y = h - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < w; x++)
                {
                    Color32 c = px[y * w + x];
                    raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
                }
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true))
            {
                raw.Position = 0;
                raw.CopyTo(zs);
            }
            MemoryStream o = new MemoryStream();
            o.Write(Signature, 0, 8);
            byte[] ihdr = new byte[13];
            BigEndian(ihdr, 0, w);
            BigEndian(ihdr, 4, h);
            ihdr[8] = 8;
            ihdr[9] = 6;
            Chunk(o, "IHDR", ihdr);
            Chunk(o, "IDAT", z.ToArray());
            Chunk(o, "IEND", new byte[0]);
            return o.ToArray();
        }

        /// <summary>The size from the IHDR chunk; false when the data is not a PNG.</summary>
        public static bool ReadSize(byte[] data, out int w, out int h)
        {
            w = h = 0;
            if (data == null || data.Length < 24 || data[0] != 137 || data[1] != 80 || System.Text.Encoding.ASCII.GetString(data, 12, 4) != "IHDR")
            {
                return false;
            }
            w = ReadBig(data, 16);
            h = ReadBig(data, 20);
            return true;
        }

        static int ReadBig(byte[] d, int i) { return (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3]; }

        static void BigEndian(byte[] d, int i, int v)
        {
            d[i] = (byte)(v >> 24); d[i + 1] = (byte)(v >> 16); d[i + 2] = (byte)(v >> 8); d[i + 3] = (byte)v;
        }

        static void Chunk(Stream o, string id, byte[] body)
        {
            byte[] head = new byte[8];
            BigEndian(head, 0, body.Length);
            System.Text.Encoding.ASCII.GetBytes(id, 0, 4, head, 4);
            o.Write(head, 0, 8);
            o.Write(body, 0, body.Length);
            uint crc = Crc(head, 4, 4, 0xffffffff);
            crc = Crc(body, 0, body.Length, crc) ^ 0xffffffff;
            byte[] c = new byte[4];
            BigEndian(c, 0, (int)crc);
            o.Write(c, 0, 4);
        }

        static uint Crc(byte[] d, int at, int len, uint crc)
        {
            for (int i = at; i < at + len; i++)
            {
                crc ^= d[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
            }
            return crc;
        }
    }
}
