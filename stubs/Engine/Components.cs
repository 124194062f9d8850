// Stand-in for the engine's built-in components and assets; nothing is drawn or played.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // The first enabled camera whose object is tagged "MainCamera".
        public static Camera main => Player.objects.Where(g => g.tag == "MainCamera" && g.InScene && g.activeInHierarchy)
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
    }

    public class Renderer : Component
    {
        public Material material = new Material(null);
    }

    public class Material : Object
    {
        public Color color;
        public Vector2 mainTextureScale = new Vector2(1, 1);
        public Vector2 mainTextureOffset;
        /// <summary>
        /// The shader argument is ignored here, unlike Unity, where the material uses it.
        /// </summary>
        public Material(Shader shader) { }
        public bool SetPass(int pass) => true;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new Shader with the given name, even for a name no shader has, whereas
        /// Unity returns null when no shader is found.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    // Immediate-mode drawing; there is no renderer, so nothing is drawn.
    public static class GL
    {
        public const int QUADS = 7;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex3(float x, float y, float z) { }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;
    }

    public class AudioClip : Object { }

    public class Sprite : Object { }

    public class Animator : Behaviour
    {
        // The state last played.
        public string state;
        public void Play(string stateName) => state = stateName;
    }

    public class RectTransform
    {
        public enum Axis { Horizontal, Vertical }
        public Vector2 sizeDelta;

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal)
                sizeDelta.x = size;
            else
                sizeDelta.y = size;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        readonly RectTransform rect = new RectTransform();
        public RectTransform rectTransform => rect;

        // Marks the graphic for redrawing; there is no renderer here.
        public void SetAllDirty() { }
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }
}
