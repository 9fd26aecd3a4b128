// Stand-in for the Unity engine (UnityEngine): renderers, sprites, textures, materials, line
// renderers, text meshes, particle systems, fonts and the camera. They hold state and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool _enabled = true;
        [SerializeField] private Material _shared_material;
        [NonSerialized] private Material _material;
        public int sortingOrder;

        // Each renderer gets its own copy of the shared material on first use, as in Unity.
        public Material material
        {
            get
            {
                if (_material == null)
                {
                    _material = _shared_material != null ? new Material(_shared_material) : new Material((Shader)null);
                    _material.name = (_shared_material != null ? _shared_material.name : "Default") + " (Instance)";
                }
                return _material;
            }
            set { _material = value; _shared_material = value; }
        }
        internal virtual Vector2 LocalSize { get { return Vector2.one; } }

        public Bounds bounds
        {
            get
            {
                // The box is centred on the transform's position and ignores rotation and the
                // sprite's pivot offset; Unity's world bounds follow the rotated, pivoted
                // geometry.
                Vector3 s = transform.lossyScale;
                Vector2 size = LocalSize;
                return new Bounds(transform.position, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0f));
            }
        }
    }

    /// <summary>
    /// Its bounds are always a unit square times the scale, whatever mesh it has; Unity measures
    /// the mesh.
    /// </summary>
    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        internal override Vector2 LocalSize { get { return sprite == null ? Vector2.one : sprite.bounds.size; } }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] _positions = new Vector3[2];
        public float startWidth = 1f, endWidth = 1f;

        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetPosition(int index, Vector3 position) { _positions[index] = position; }
    }

    public enum TextAnchor { MiddleCenter = 4 }

    public class TextMesh : Component
    {
        public string text = "";
        public TextAnchor anchor;
        public float characterSize = 1f;
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        [NonSerialized] private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var kv in source._colors) _colors[kv.Key] = kv.Value;
        }

        public void SetColor(string property, Color value) { _colors[property] = value; }
    }

    public class Font : Object
    {
        public Material material;

        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        public void SetPixels(Color[] colors) { Array.Copy(colors, _pixels, Math.Min(colors.Length, _pixels.Length)); }
        public Color[] GetPixels() { return (Color[])_pixels.Clone(); }
        /// <summary>
        /// Does nothing, and the format and mipmap arguments are ignored; in Unity, Apply uploads
        /// the pixels to the GPU.
        /// </summary>
        public void Apply() { }

        // The stand-in renderer draws nothing, so there is no image to encode.
        public byte[] EncodeToJPG() { return new byte[0]; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public Bounds bounds
        {
            get
            {
                Vector2 size = new Vector2(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit);
                Vector2 center = new Vector2(size.x * (0.5f - pivot.x), size.y * (0.5f - pivot.y));
                return new Bounds(center, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit <= 0 ? 100f : pixelsPerUnit };
        }
    }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public float startLifetime = 5f;
        public float duration = 5f;
        public bool loop = true;
        public bool playOnAwake = true;
        [NonSerialized] private bool _playing;
        [NonSerialized] private double _start_time;

        // A system that does not loop stops by itself after its duration and the last particles' lifetime.
        public bool isPlaying
        {
            get { return _playing && (loop || Time._time - _start_time < duration + startLifetime); }
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            if (!isPlaying) _start_time = Time._time;
            _playing = true;
            if (withChildren) foreach (ParticleSystem child in Children()) child.Play(false);
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            _playing = false;
            if (withChildren) foreach (ParticleSystem child in Children()) child.Stop(false);
        }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
        public void Simulate(float t, bool withChildren, bool restart)
        {
            // Only stops playback; Unity advances the system by t seconds and leaves it paused,
            // restarting it first when restart is true.
            _playing = false;
            if (withChildren) foreach (ParticleSystem child in Children()) child.Simulate(t, false, restart);
        }

        private IEnumerable<ParticleSystem> Children()
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) yield return p;
        }

        internal override void OnSwitched(bool on)
        {
            if (on && playOnAwake) Play(false);
            else if (!on) _playing = false;
        }
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public Rect rect = new Rect(0, 0, 1, 1);
        [NonSerialized] private float? _aspect;

        public static Camera main
        {
            get
            {
                foreach (Camera c in Engine._cameras)
                    if (!c._destroyed && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        public float pixelWidth { get { return rect.width * Screen.width; } }
        public float pixelHeight { get { return rect.height * Screen.height; } }
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } }
        public float aspect
        {
            get { return _aspect ?? (pixelHeight == 0f ? 1f : pixelWidth / pixelHeight); }
            set { _aspect = value; }
        }

        /// <summary>
        /// Always maps as an orthographic camera, whatever the orthographic flag says; Unity
        /// projects with perspective when it is false.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Rect r = pixelRect;
            float nx = r.width == 0f ? 0f : (p.x - r.x) / r.width * 2f - 1f;
            float ny = r.height == 0f ? 0f : (p.y - r.y) / r.height * 2f - 1f;
            Vector3 local = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Rect r = pixelRect;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float nx = orthographicSize == 0f ? 0f : local.x / (orthographicSize * aspect);
            float ny = orthographicSize == 0f ? 0f : local.y / orthographicSize;
            return new Vector3(r.x + (nx + 1f) / 2f * r.width, r.y + (ny + 1f) / 2f * r.height, local.z);
        }
    }
}
