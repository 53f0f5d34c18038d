// Stand-in for Unity 4's asset types: Texture, Texture2D, MovieTexture, Material, TextAsset, AudioClip, AnimationClip.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int _width, _height;
        public virtual int width { get { return _width; } }
        public virtual int height { get { return _height; } }
    }

    public sealed class Texture2D : Texture
    {
        Color[] _pixels;
        TextureFormat _format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            _width = width; _height = height; _format = format;
        }

        public TextureFormat format { get { return _format; } }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != _width * _height)
                throw new ArgumentException("Array size must be at least width*height");
            _pixels = (Color[])colors.Clone();
        }
        internal Color[] GetPixels() { return _pixels ?? new Color[_width * _height]; }
        public void Apply() { }

        /// A real PNG (8-bit RGBA) of the texture's pixels (blank when never set).
        public byte[] EncodeToPNG()
        {
            Color[] px = GetPixels();
            var raw = new MemoryStream();
            for (int y = _height - 1; y >= 0; y--) // PNG rows go top-down, Unity pixels bottom-up
            {
                raw.WriteByte(0);
                for (int x = 0; x < _width; x++)
                {
                    Color c = px[y * _width + x];
                    raw.WriteByte(B(c.r)); raw.WriteByte(B(c.g)); raw.WriteByte(B(c.b)); raw.WriteByte(B(c.a));
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
            var o = new MemoryStream();
            o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BE(ihdr, 0, _width); BE(ihdr, 4, _height); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(o, "IHDR", ihdr); Chunk(o, "IDAT", z.ToArray()); Chunk(o, "IEND", new byte[0]);
            return o.ToArray();
        }

        /// Takes the image size from the PNG header (pixels stay blank), like Unity resizing the texture.
        public bool LoadImage(byte[] data)
        {
            if (!Png.ReadSize(data, out int w, out int h, out bool alpha)) return false;
            _width = w; _height = h; _pixels = null;
            _format = alpha ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            return true;
        }

        internal static Texture2D FromPngFile(string path)
        {
            byte[] head = new byte[32];
            using (var f = File.OpenRead(path)) f.ReadAtLeast(head, head.Length, false);
            Png.ReadSize(head, out int w, out int h, out bool alpha);
            return new Texture2D(w, h, alpha ? TextureFormat.RGBA32 : TextureFormat.RGB24, false) { name = Path.GetFileNameWithoutExtension(path) };
        }

        static byte B(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255f); }
        static void BE(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4]; BE(len, 0, data.Length); s.Write(len);
            var td = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) td[i] = (byte)type[i];
            Array.Copy(data, 0, td, 4, data.Length);
            s.Write(td);
            var crc = new byte[4]; BE(crc, 0, (int)Png.Crc(td)); s.Write(crc);
        }
    }

    static class Png
    {
        /// Width and height from the IHDR chunk; false when the data is not a PNG.
        internal static bool ReadSize(byte[] d, out int w, out int h, out bool alpha)
        {
            w = h = 0; alpha = false;
            if (d == null || d.Length < 26 || d[0] != 137 || d[1] != 80 || d[2] != 78 || d[3] != 71) return false;
            w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
            h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
            alpha = d[25] == 4 || d[25] == 6;
            return true;
        }
        static uint[] table;
        internal static uint Crc(byte[] b)
        {
            if (table == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
                table = t;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte x in b) crc = table[(crc ^ x) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }
    }

    /// A movie: plain state (playing, time advanced by Host.Step, length from the .movie placeholder).
    public sealed class MovieTexture : Texture
    {
        internal float _duration;
        internal float _time;
        internal bool _playing;
        AudioClip _audio;

        internal MovieTexture(string name, float duration)
        {
            this.name = name; _duration = duration; _width = 640; _height = 360;
            _audio = new AudioClip(name, duration);
            Host.movies.Add(new WeakReference<MovieTexture>(this));
        }

        public float duration { get { return _duration; } }
        public bool isPlaying { get { return _playing; } }
        public AudioClip audioClip { get { return _audio; } }
        public void Play() { _playing = true; }
        public void Pause() { _playing = false; }
        public void Stop() { _playing = false; _time = 0; }

        internal void Step(float dt)
        {
            if (!_playing) return;
            _time += dt;
            if (_time >= _duration) { _time = _duration; _playing = false; }
        }
    }

    public class Material : Object
    {
        Texture _mainTexture;
        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException("source");
            name = source.name; _mainTexture = source._mainTexture;
        }
        internal Material(string name) { this.name = name; }
        public Texture mainTexture { get { return _mainTexture; } set { _mainTexture = value; } }
    }

    public class TextAsset : Object
    {
        string _text;
        internal TextAsset(string name, string text) { this.name = name; _text = text; }
        public string text { get { return _text; } }
        public override string ToString() { return _text; }
    }

    public sealed class AudioClip : Object
    {
        internal float _length;
        internal AudioClip(string name, float length) { this.name = name; _length = length; }
        public float length { get { return _length; } }
    }

    public sealed class AnimationClip : Object
    {
        internal float _length;
        internal AnimationClip(string name, float length) { this.name = name; _length = length; }
        public float length { get { return _length; } }
    }
}
