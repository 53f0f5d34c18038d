// Stand-in for Unity 4's built-in components: Camera, Renderer, Collider (and Collision), Animation (and AnimationState), AudioSource, AudioListener, Light, Skybox, GUITexture, and Physics.Raycast.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        Rect _rect = new Rect(0, 0, 1, 1);
        float _fov = 60f, _near = 0.3f, _far = 1000f, _aspect = -1f;
        Color _background = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0.019607844f);

        /// The camera on the active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (GameObject g in Host.LiveObjects())
                    if (g.activeInHierarchy && g.tag == "MainCamera") { Camera c = g.GetComponent<Camera>(); if (c != null && c.enabled) return c; }
                return null;
            }
        }

        /// Viewport rect, 0..1, bottom-left origin.
        public Rect rect { get { return _rect; } set { _rect = value; } }
        /// The viewport in screen pixels (bottom-left origin).
        public Rect pixelRect
        {
            get { return new Rect(_rect.x * Screen.width, _rect.y * Screen.height, _rect.width * Screen.width, _rect.height * Screen.height); }
        }
        public float aspect
        {
            get
            {
                if (_aspect > 0) return _aspect;
                Rect p = pixelRect;
                return p.height > 0 ? p.width / p.height : 1f;
            }
            set { _aspect = value; }
        }
        public void ResetAspect() { _aspect = -1f; }
        public float fieldOfView { get { return _fov; } set { _fov = value; } }
        public float nearClipPlane { get { return _near; } set { _near = value; } }
        public float farClipPlane { get { return _far; } set { _far = value; } }
        [Obsolete("use Camera.nearClipPlane instead.")] public float near { get { return _near; } set { _near = value; } }
        [Obsolete("use Camera.farClipPlane instead.")] public float far { get { return _far; } set { _far = value; } }
        public Color backgroundColor { get { return _background; } set { _background = value; } }

        // Plain perspective projection: the camera looks along its transform's +z.
        float TanHalf { get { return (float)Math.Tan(_fov * 0.5 * Math.PI / 180.0); } }

        /// World point -> screen pixels (bottom-left origin); z = distance in front of the camera in world units.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float z = local.z;
            if (Math.Abs(z) < 1e-7f) z = 1e-7f;
            float th = TanHalf;
            float nx = local.x / (z * th * aspect), ny = local.y / (z * th);
            Rect p = pixelRect;
            return new Vector3(p.x + (nx + 1f) * 0.5f * p.width, p.y + (ny + 1f) * 0.5f * p.height, local.z);
        }

        /// Screen pixels (bottom-left origin) and z = distance in front of the camera -> world point.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect p = pixelRect;
            float nx = p.width > 0 ? (position.x - p.x) / p.width * 2f - 1f : 0f;
            float ny = p.height > 0 ? (position.y - p.y) / p.height * 2f - 1f : 0f;
            float z = position.z, th = TanHalf;
            Vector3 local = new Vector3(nx * z * th * aspect, ny * z * th, z);
            Transform t = transform;
            return t.position + t.rotation * local;
        }

        /// Ray from the near plane through the screen point, away from the camera.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, _near));
            return new Ray(near, near - transform.position);
        }

        internal override void CopyFrom(Component src, Func<Object, Object> remap)
        {
            base.CopyFrom(src, remap);
            var c = (Camera)src;
            _rect = c._rect; _fov = c._fov; _near = c._near; _far = c._far; _aspect = c._aspect; _background = c._background;
        }
    }

    public class Renderer : Component
    {
        internal bool _enabled = true;
        internal Material[] _materials = { new Material("Default-Diffuse") }; // a renderer comes with a material, as in a real scene
        bool _instanced;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }

        /// The renderer's own material: the shared one is copied on first use, like Unity.
        public Material material
        {
            get
            {
                if (_materials.Length == 0) return null;
                Instance();
                return _materials[0];
            }
            set
            {
                if (_materials.Length == 0) _materials = new Material[1];
                _materials[0] = value;
                _instanced = true;
            }
        }
        public Material[] materials
        {
            get { Instance(); return (Material[])_materials.Clone(); }
            set { _materials = value != null ? (Material[])value.Clone() : new Material[0]; _instanced = true; }
        }

        void Instance()
        {
            if (_instanced) return;
            _instanced = true;
            for (int i = 0; i < _materials.Length; i++)
                if (_materials[i] != null) _materials[i] = new Material(_materials[i]) { name = _materials[i].name + " (Instance)" };
        }

        internal override void CopyFrom(Component src, Func<Object, Object> remap)
        {
            var r = (Renderer)src;
            _enabled = r._enabled;
            _materials = new Material[r._materials.Length];
            for (int i = 0; i < _materials.Length; i++) _materials[i] = (Material)remap(r._materials[i]);
            _instanced = false;
        }
    }

    /// A collider is taken as a box around its object: 'size' (stand-in only, default 1 1 1) in the object's
    /// local space, centred on its position, rotated and scaled with it (like a default BoxCollider).
    public class Collider : Component
    {
        /// Stand-in only: the box size in local units (set it from a prefab with Collider(size=2 1 2)).
        public Vector3 size = Vector3.one;
        internal override void CopyFrom(Component src, Func<Object, Object> remap) { size = ((Collider)src).size; }
    }

    /// <summary>
    /// Empty in this stub, unlike Unity's Collision, which carries the other collider, the contact
    /// points and the relative velocity.
    /// </summary>
    public class Collision { }

    public static class Physics
    {
        const int IgnoreRaycastLayer = 2;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, distance);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir.sqrMagnitude == 0) return false;
            float best = float.PositiveInfinity;
            bool hit = false;
            foreach (GameObject g in Host.LiveObjects())
            {
                if (!g.activeInHierarchy || g.layer == IgnoreRaycastLayer) continue;
                foreach (Component c in g._components)
                {
                    // Collider has no enabled flag or isTrigger in this stub, so every collider on
                    // an active object is tested; Unity skips disabled colliders.
                    if (!(c is Collider col) || c._destroyed) continue;
                    if (HitBox(col, origin, dir, out float t) && t <= distance && t < best)
                    {
                        best = t; hit = true;
                        hitInfo = new RaycastHit { _collider = col, distance = t, point = origin + dir * t };
                    }
                }
            }
            return hit;
        }

        // Slab test in the collider's local space; t stays the world distance since the map is affine.
        static bool HitBox(Collider col, Vector3 origin, Vector3 dir, out float tHit)
        {
            tHit = 0;
            Transform tr = col.transform;
            Vector3 o = tr.InverseTransformPoint(origin);
            Vector3 d = tr.InverseTransformPoint(origin + dir) - o;
            Vector3 h = col.size * 0.5f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, hh = { Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z) };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dd[i]) < 1e-12f)
                {
                    if (oo[i] < -hh[i] || oo[i] > hh[i]) return false;
                    continue;
                }
                float t1 = (-hh[i] - oo[i]) / dd[i], t2 = (hh[i] - oo[i]) / dd[i];
                if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
                if (t1 > tmin) { tmin = t1; axis = i; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (tmin < 0 || axis < 0) return false; // a ray starting inside a box does not hit it
            tHit = tmin;
            return true;
        }
    }

    public sealed class AnimationState
    {
        internal AnimationClip _clip;
        internal bool _enabled;
        public float time;
        public float speed = 1f;
        internal AnimationState(AnimationClip clip) { _clip = clip; }
        public float length { get { return _clip != null ? _clip.length : 0f; } }
    }

    /// Plain animation player: its states' time advances with Host.Step while playing; clips play once.
    public sealed class Animation : Behaviour, IEnumerable
    {
        AnimationClip _clip;
        internal readonly List<AnimationState> _states = new List<AnimationState>();

        public AnimationClip clip
        {
            get { return _clip; }
            set { _clip = value; if (value != null && State(value) == null) _states.Add(new AnimationState(value)); }
        }
        /// Stand-in only (prefab text `Animation(length=2)`): gives the animation a clip of that length, named after its object.
        internal float length
        {
            get { return _clip != null ? _clip.length : 0f; }
            set { clip = new AnimationClip(_go != null ? _go.name : "clip", value); }
        }
        AnimationState State(AnimationClip c) { foreach (var s in _states) if (s._clip == c) return s; return null; }

        public bool isPlaying { get { foreach (var s in _states) if (s._enabled) return true; return false; } }

        public bool Play()
        {
            if (_clip == null) return false;
            AnimationState st = State(_clip);
            foreach (var s in _states) if (s != st) { s._enabled = false; s.time = 0; }
            st._enabled = true;
            return true;
        }
        public void Stop() { foreach (var s in _states) { s._enabled = false; s.time = 0; } }
        public IEnumerator GetEnumerator() { return new List<AnimationState>(_states).GetEnumerator(); }

        internal void Step(float dt)
        {
            if (!_enabled) return;
            foreach (var s in _states)
            {
                if (!s._enabled) continue;
                s.time += dt * s.speed;
                // There is no wrap mode here: a state always stops and rewinds when it reaches its
                // end, or 0 when playing backwards, where Unity's Animation can loop or ping-pong
                // depending on wrapMode.
                if ((s.speed > 0 && s.time >= s.length) || (s.speed < 0 && s.time <= 0)) { s._enabled = false; s.time = 0; }
            }
        }

        internal override void CopyFrom(Component src, Func<Object, Object> remap)
        {
            base.CopyFrom(src, remap);
            var a = (Animation)src;
            _clip = a._clip;
            foreach (var s in a._states) _states.Add(new AnimationState(s._clip) { time = s.time, speed = s.speed, _enabled = s._enabled });
        }
    }

    /// Plain audio player: state only, no sound; time advances with Host.Step while playing.
    public sealed class AudioSource : Behaviour
    {
        AudioClip _clip;
        internal bool _playing;
        internal float _time;
        public AudioClip clip { get { return _clip; } set { _clip = value; } }
        public bool isPlaying { get { return _playing; } }
        public void Play() { if (_clip != null) _playing = true; }
        public void Pause() { _playing = false; }
        public void Stop() { _playing = false; _time = 0; }

        internal void Step(float dt)
        {
            if (!_playing || AudioListener.pause) return;
            _time += dt;
            // There is no loop flag here: playback always stops and rewinds at the clip's end,
            // where Unity's AudioSource starts the clip again when loop is set.
            if (_clip == null || _time >= _clip.length) { _playing = false; _time = 0; }
        }

        internal override void CopyFrom(Component src, Func<Object, Object> remap)
        {
            base.CopyFrom(src, remap);
            _clip = ((AudioSource)src)._clip;
        }
    }

    public static class AudioListener
    {
        static float _volume = 1f;
        public static float volume { get { return _volume; } set { _volume = value; } }
        public static bool pause { get; set; }
    }

    /// <summary>
    /// Has no members in this stub, unlike Unity's Light, which has a type, colour, intensity and
    /// range.
    /// </summary>
    public sealed class Light : Behaviour { }

    public sealed class Skybox : Behaviour
    {
        Material _material;
        public Material material { get { return _material; } set { _material = value; } }
        internal override void CopyFrom(Component src, Func<Object, Object> remap)
        {
            base.CopyFrom(src, remap);
            _material = (Material)remap(((Skybox)src)._material);
        }
    }

    public sealed class GUITexture : Behaviour
    {
        Texture _texture;
        Rect _pixelInset;
        public Texture texture { get { return _texture; } set { _texture = value; } }
        public Rect pixelInset { get { return _pixelInset; } set { _pixelInset = value; } }
        internal override void CopyFrom(Component src, Func<Object, Object> remap)
        {
            base.CopyFrom(src, remap);
            var g = (GUITexture)src;
            _texture = (Texture)remap(g._texture); _pixelInset = g._pixelInset;
        }
    }
}
