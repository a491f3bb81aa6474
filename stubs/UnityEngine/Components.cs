// Stand-in for the Unity engine: Camera (orthographic projection on the fixed Screen size) and the components
// that only hold state (or only take calls) here: Animator, AudioSource, AudioClip, AudioListener, LineRenderer,
// ParticleSystem, Renderer, Material, WindZone. Nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        float aspect => (float)Screen.width / Screen.height;

        internal static List<Camera> all = new List<Camera>();
        public static Camera main
        {
            get
            {
                foreach (Camera c in all) if (c.enabled && c.gameObject.tag == "MainCamera" && c.gameObject.IsLive) return c;
                return null;
            }
        }

        // half height of the view at depth z in front of the camera
        float HalfHeight(float z) => orthographic ? orthographicSize : Math.Abs(z) * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 rel = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfHeight(rel.z);
            if (h == 0f) return new Vector3(0.5f, 0.5f, rel.z);
            return new Vector3((rel.x / (h * aspect) + 1f) * 0.5f, (rel.y / h + 1f) * 0.5f, rel.z);
        }
        Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = HalfHeight(v.z);
            Vector3 rel = new Vector3((v.x * 2f - 1f) * h * aspect, (v.y * 2f - 1f) * h, v.z);
            return transform.position + transform.rotation * rel;
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
    }

    // Takes the calls; no animation is evaluated and nothing reads the parameters back.
    public class Animator : Behaviour
    {
        public void Play(string stateName) { }
        public void Play(string stateName, int layer) { }
        public void Play(string stateName, int layer, float normalizedTime) { }
        public void SetBool(string name, bool value) { }
        public void SetFloat(string name, float value) { }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        // stand-in factory (Unity's own Create takes sample data): a clip of the given length in seconds
        public static AudioClip Create(string name, float length) => new AudioClip { name = name, length = length };
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    // Plays nothing; isPlaying is true after Play until the clip's length (divided by pitch) of unscaled time
    // has passed, or forever while loop is set. Like Unity, audio does not follow Time.timeScale.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        double playStart = double.NaN;
        public bool isPlaying
        {
            get
            {
                if (double.IsNaN(playStart) || clip == null) return false;
                if (loop) return true;
                float p = Math.Abs(pitch);
                return p > 0f && Time.unscaledTimeD - playStart < clip.length / p;
            }
        }
        public void Play() { playStart = Time.unscaledTimeD; }
        internal override void AfterClone() { playStart = double.NaN; }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];
        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, Math.Max(0, value));
        }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class ParticleSystem : Component
    {
        internal bool collisionEnabled;
        public struct CollisionModule
        {
            internal ParticleSystem system;
            public bool enabled { get => system.collisionEnabled; set => system.collisionEnabled = value; }
        }
        public CollisionModule collision => new CollisionModule { system = this };
    }

    public class Renderer : Component
    {
        bool _enabled = true;
        public bool enabled { get => _enabled; set => _enabled = value; }
        Material _material = new Material();
        public Material material => _material;
        public Material[] materials => new[] { _material };
        internal override void AfterClone() { _material = (Material)_material.CopyAsset(); }
    }

    public class Material : Object
    {
        Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        public Vector2 mainTextureOffset => offsets.TryGetValue("_MainTex", out Vector2 v) ? v : Vector2.zero;
        public void SetTextureOffset(string name, Vector2 value) { offsets = new Dictionary<string, Vector2>(offsets) { [name] = value }; }
    }

    public class WindZone : Component { }
}
