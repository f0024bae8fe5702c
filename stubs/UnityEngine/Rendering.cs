// Stand-in for UnityEngine (Unity's engine API): Camera (top-down screen mapping) and plain renderers, materials, sprites.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // Screen <-> world as a top-down orthographic view of the XZ plane, centred on the camera's x/z,
    // the screen height covering 2 * orthographicSize world units; a screen point's z is the depth below the camera.
    public partial class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();
        public Camera() { cameras.Add(this); }
        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => c.destroyed);
                return cameras.FirstOrDefault(c => c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera"));
            }
        }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;

        float UnitsPerPixel => 2f * orthographicSize / Screen.height;
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y - p.z, c.z + (p.y - Screen.height / 2f) * UnitsPerPixel);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            return new Vector3(Screen.width / 2f + (w.x - c.x) / UnitsPerPixel, Screen.height / 2f + (w.z - c.z) / UnitsPerPixel, c.y - w.y);
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Never null here, unlike Unity, which gives null for a shader name it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
        public Material() { }
        /// <summary>
        /// The shader argument is dropped, unlike Unity, which keeps it as the material's shader.
        /// </summary>
        public Material(Shader shader) { }
    }

    // Each renderer has its own material instance, as Renderer.material gives in Unity.
    public class Renderer : Component
    {
        Material materialField;
        public Material material
        {
            get => materialField ?? (materialField = new Material());
            set => materialField = value;
        }
    }
    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool useWorldSpace { get; set; } = true;
        public int positionCount
        {
            get => positions.Length;
            set => System.Array.Resize(ref positions, value);
        }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class TrailRenderer : Renderer
    {
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public partial class Sprite : Object { }
}
