// Stand-in for the Unity engine's rendering, audio, animation and physics types: it holds their state and draws, plays and simulates nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal, UnscaledTime }

    public class RuntimeAnimatorController : Object
    {
        internal RuntimeAnimatorController() { }
    }

    // No clip runs, so no animation event fires: Play and SetBool only record what was asked.
    public class Animator : Behaviour
    {
        internal string state;
        internal readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public AnimatorUpdateMode updateMode { get; set; }

        public void Play(string stateName) => state = stateName;
        public void Play(string stateName, int layer, float normalizedTime) => state = stateName;
        public void SetBool(string name, bool value) => bools[name] = value;
    }

    public class AudioClip : Object { }

    public class AudioListener : Behaviour { }

    // Plays no sound: it records the clip, the volume and whether it was told to play.
    public class AudioSource : Behaviour
    {
        float m_Volume = 1;
        bool playing;
        internal AudioClip lastOneShot;

        public AudioClip clip { get; set; }
        public bool isPlaying => playing && clip != null;

        public float volume
        {
            get => m_Volume;
            set => m_Volume = Mathf.Clamp01(value);
        }

        public void Play() => playing = clip != null;
        public void Stop() => playing = false;
        public void PlayOneShot(AudioClip clip) => lastOneShot = clip;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;

        // The first active camera tagged "MainCamera", else the first active camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var g in Engine.all)
                {
                    if (g.destroyed || !g.activeInHierarchy) continue;
                    foreach (var c in g.comps)
                    {
                        if (c is not Camera cam || cam.destroyed || !cam.enabled) continue;
                        if (g.CompareTag("MainCamera")) return cam;
                        first ??= cam;
                    }
                }
                // If no enabled camera is tagged MainCamera, this stub returns the first enabled
                // camera it found, unlike Unity, which returns null.
                return first;
            }
        }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1;
        public float range { get; set; } = 10;
        public float spotAngle { get; set; } = 30;
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        internal readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        internal readonly HashSet<string> keywords = new HashSet<string>();

        internal Material() { }

        public Color color
        {
            get => colors.TryGetValue("_Color", out var c) ? c : new Color(1, 1, 1, 1);
            set => colors["_Color"] = value;
        }

        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public float GetFloat(string name) => floats.TryGetValue(name, out var f) ? f : 0;
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetColor(string name, Color value) => colors[name] = value;
        public void SetTexture(string name, Texture value) => textures[name] = value;
    }

    public class Renderer : Component
    {
        Material m_Material;

        public Bounds bounds { get; internal set; }
        public bool enabled { get; set; } = true;

        public Material material
        {
            get => m_Material ??= new Material();
            set => m_Material = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = new Color(1, 1, 1, 1);
        public Sprite sprite { get; set; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        /// <summary>
        /// Both do nothing in this stub, so bounds and normals stay as they were; Unity recomputes
        /// them from the vertices and triangles.
        /// </summary>
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = new Vector3(1, 1, 1);
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Rigidbody : Component
    {
        public Vector3 angularVelocity { get; set; }
    }

    // Emits nothing, so a played system is never alive.
    public class ParticleSystem : Component
    {
        internal bool played;
        public void Play() => played = true;
        public bool IsAlive(bool withChildren) => false;
    }

    public struct RaycastHit
    {
        public float distance { get; internal set; }
        public Vector3 point { get; internal set; }
        public Transform transform { get; internal set; }
    }

    // There is no physics world: a ray hits nothing, or the collider that the host or a test says
    // the physics engine would find (Engine.RayHit), at the ray's origin.
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            // maxDistance is ignored and the hit's distance is left at 0, unlike Unity, which only
            // reports hits within maxDistance and sets the distance along the ray.
            var c = Engine.RayHit;
            bool hit = c && c.enabled && c.go.activeInHierarchy;
            hitInfo = hit ? new RaycastHit { transform = c.transform, point = ray.origin } : default;
            return hit;
        }
    }

    public enum RenderTextureFormat { ARGB32, Depth, Default }

    public class Texture : Object
    {
        internal Texture() { }
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        internal Texture2D() { }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class RenderTexture : Texture
    {
        internal RenderTexture() { }

        public RenderTextureFormat format { get; set; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
            => new RenderTexture { width = width, height = height, format = format };

        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class Graphics
    {
        /// <summary>
        /// Copies nothing in this stub; Unity draws source into dest.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
    }

    public class Sprite : Object
    {
        internal Sprite() { }

        public Texture2D texture { get; private set; }

        /// <summary>
        /// rect and pivot are ignored here; Unity builds the sprite from that part of the texture
        /// around that pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public static class ImageConversion
    {
        static readonly byte[] pngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        // Decodes no pixels: it takes the size from a PNG's IHDR chunk. Other data is refused.
        public static bool LoadImage(Texture2D tex, byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            for (int i = 0; i < 8; i++) if (data[i] != pngSignature[i]) return false;
            if (data[12] != 'I' || data[13] != 'H' || data[14] != 'D' || data[15] != 'R') return false;
            tex.width = ReadInt(data, 16);
            tex.height = ReadInt(data, 20);
            return true;
        }

        static int ReadInt(byte[] b, int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
    }
}
