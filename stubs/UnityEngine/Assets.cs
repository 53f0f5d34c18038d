// Stand-in for Unity 4's asset types: Texture, Texture2D, MovieTexture, Material, TextAsset, AudioClip, AnimationClip.
using System;
using System.IO;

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
        /// The pixel nearest to (u, v), both 0..1 (the stand-in blends nothing).
        public Color GetPixelBilinear(float u, float v)
        {
            int x = (int)Mathf.Clamp(u * _width, 0, _width - 1), y = (int)Mathf.Clamp(v * _height, 0, _height - 1);
            return _pixels == null ? new Color() : _pixels[y * _width + x];
        }
        /// <summary>
        /// The body is empty here, so nothing happens, whereas Unity's Texture2D.Apply uploads the
        /// pixels set before it to the graphics card.
        /// </summary>
        public void Apply() { }

        internal static Texture2D FromPngFile(string path)
        {
            byte[] head = new byte[32];
            using (var f = File.OpenRead(path)) f.ReadAtLeast(head, head.Length, false);
            Png.ReadSize(head, out int w, out int h, out bool alpha);
            return new Texture2D(w, h, alpha ? TextureFormat.RGBA32 : TextureFormat.RGB24, false) { name = Path.GetFileNameWithoutExtension(path) };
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
            // The size is fixed at 640 x 360 here for every movie, whereas Unity's MovieTexture
            // reports the movie's own frame size.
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
