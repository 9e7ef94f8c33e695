// Stand-in for the engine's rendering, GUI, camera, particle and audio parts. Nothing is drawn or
// heard: renderers have bounds and a visibility in the main camera's view, cameras project points
// and rays, GUI calls record their text, and particles and sounds keep their state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
        public int renderQueue = 2000;

        public Material(string name) { this.name = name; }
    }

    public class Mesh : Object
    {
        Vector3[] points = new Vector3[0];
        Vector2[] coordinates = new Vector2[0];
        Bounds box;

        public Vector3[] vertices
        {
            get { return (Vector3[])points.Clone(); }
            set { points = (Vector3[])value.Clone(); RecalculateBounds(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])coordinates.Clone(); }
            set { coordinates = (Vector2[])value.Clone(); }
        }

        public Bounds bounds { get { return box; } }

        public void RecalculateBounds()
        {
            box = new Bounds(points.Length > 0 ? points[0] : Vector3.zero, Vector3.zero);
            foreach (var p in points)
                box.Encapsulate(p);
        }

        internal Mesh Clone()
        {
            return new Mesh { name = name + " Instance", points = points, coordinates = coordinates, box = box };
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        [NonSerialized] bool ownsMesh;

        // The first use makes this filter's own copy of the shared mesh, as the engine does.
        public Mesh mesh
        {
            get
            {
                if (!ownsMesh && sharedMesh != null)
                {
                    sharedMesh = sharedMesh.Clone();
                    ownsMesh = true;
                }
                return sharedMesh;
            }
            set { sharedMesh = value; ownsMesh = true; }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        [NonSerialized] Material own;
        [NonSerialized] bool wasVisible;

        // The first use makes this renderer's own copy of its material, as the engine does.
        public Material material
        {
            get
            {
                if (sharedMaterial != null && sharedMaterial != own)
                    sharedMaterial = own = new Material(sharedMaterial.name + " (Instance)") { color = sharedMaterial.color, renderQueue = sharedMaterial.renderQueue };
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }

        // Text grows its box with its lines; a mesh gives its own box; anything else is a unit cube.
        public Bounds bounds
        {
            get
            {
                Vector3 center = Vector3.zero, size = Vector3.one;
                var text = GetComponent<TextMesh>();
                var filter = GetComponent<MeshFilter>();
                if (text != null)
                {
                    var lines = (text.text ?? string.Empty).Split('\n');
                    size = new Vector3(lines.Max(l => l.Length) * 0.1f, lines.Length * 0.2f, 0);
                }
                else if (filter != null && filter.sharedMesh != null)
                {
                    center = filter.sharedMesh.bounds.center;
                    size = filter.sharedMesh.bounds.size;
                }
                return Bounds.Transformed(transform.localToWorldMatrix, center, size);
            }
        }

        // Seen while its object is active, it is enabled and its box is at least partly in view.
        public bool isVisible
        {
            get
            {
                var view = Camera.main;
                return enabled && !destroyed && gameObject.activeInHierarchy && view != null && view.Sees(bounds);
            }
        }

        // Only an object with scripts can hear that its renderer came into or went out of view.
        internal static void UpdateVisibility()
        {
            foreach (Renderer r in Engine.FindComponents(typeof(Renderer)).Where(c => c.gameObject.components.Any(b => b is MonoBehaviour)).ToList())
            {
                bool now = r.isVisible;
                if (now == r.wasVisible)
                    continue;
                r.wasVisible = now;
                Engine.SendToObject(r.gameObject, now ? "OnBecameVisible" : "OnBecameInvisible");
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class Font : Object
    {
        public Material material;
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text = string.Empty;
    }

    public class GUIText : Behaviour
    {
        public string text = string.Empty;
        public Font font;
    }

    public class GUITexture : Behaviour { }

    [Serializable]
    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    [Serializable]
    public class GUIStyle
    {
        public Font font;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        // The label's text is recorded for the host to show.
        public static void Label(Rect position, string text, GUIStyle style)
        {
            Engine.Labels.Add(new KeyValuePair<Rect, string>(position, text));
        }

        // The characters the host typed this frame are added, cut to the maximum length.
        public static string TextArea(Rect position, string text, int maxLength, GUIStyle style)
        {
            text = (text ?? string.Empty) + (Engine.TypedText ?? string.Empty);
            Engine.TypedText = null;
            if (text.Length > maxLength)
                text = text.Substring(0, maxLength);
            Label(position, text, style);
            return text;
        }
    }

    public class Camera : Behaviour
    {
        float fieldOfView = 60;
        public float nearClipPlane = 0.3f;
        float farClipPlane = 1000;

        static Camera cached;
        static int cachedFrame = -1;

        // The enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                if (cachedFrame != Engine.frameCount || !cached || !cached.enabled || !cached.gameObject.activeInHierarchy || cached.tag != "MainCamera")
                {
                    cached = Engine.FindComponents(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
                    cachedFrame = Engine.frameCount;
                }
                return cached;
            }
        }

        float aspect { get { return (float)Screen.width / Screen.height; } }
        float Tangent { get { return (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        Vector3 ToLocal(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }

        // x and y in pixels from the bottom left, z the depth in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = ToLocal(position);
            float z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
            return new Vector3((0.5f + l.x / (z * Tangent * aspect) * 0.5f) * Screen.width, (0.5f + l.y / (z * Tangent) * 0.5f) * Screen.height, l.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var l = new Vector3((2 * position.x - 1) * position.z * Tangent * aspect, (2 * position.y - 1) * position.z * Tangent, position.z);
            return transform.position + transform.rotation * l;
        }

        // From the near plane through the screen point.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 v = ScreenToViewportPoint(position);
            var far = ViewportToWorldPoint(new Vector3(v.x, v.y, 1));
            var near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            return new Ray(near, far - near);
        }

        // False only when all eight corners of the box lie beyond one side of the view.
        internal bool Sees(Bounds box)
        {
            var corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
                corners[i] = ToLocal(new Vector3((i & 1) == 0 ? box.min.x : box.max.x, (i & 2) == 0 ? box.min.y : box.max.y, (i & 4) == 0 ? box.min.z : box.max.z));
            float tx = Tangent * aspect, ty = Tangent;
            for (int side = 0; side < 6; side++)
            {
                bool allOutside = true;
                foreach (var c in corners)
                {
                    float limit = side == 0 ? nearClipPlane : side == 1 ? farClipPlane : side < 4 ? c.z * tx : c.z * ty;
                    float value = side < 2 ? c.z : side < 4 ? c.x : c.y;
                    bool outside = side == 0 ? value < limit : side == 1 ? value > limit : side % 2 == 0 ? value < -limit : value > limit;
                    allOutside &= outside;
                }
                if (allOutside)
                    return false;
            }
            return true;
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class ParticleSystem : Component
    {
        public bool playOnAwake = true;
        [NonSerialized] bool playing;

        public bool isPlaying { get { return playing; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        [NonSerialized] bool playing;

        public bool isPlaying { get { return playing; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }
}
