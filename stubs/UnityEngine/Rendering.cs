// Stand-in for Unity's rendering and effects state (Material, Shader, renderers, Camera,
// ParticleSystem). Nothing is drawn: each keeps the values the scripts set.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly List<string> ids = new List<string> { "_Color" };
        public static int PropertyToID(string name)
        {
            if (!ids.Contains(name)) ids.Add(name);
            return ids.IndexOf(name);
        }
    }

    public class Material : Object
    {
        readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        /// <summary>
        /// The shader argument is ignored; in Unity it sets the material's shader.
        /// </summary>
        public Material(Shader shader) => name = "Material";
        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<int, Color>(source.colors);
        }
        public Color color { get => GetColor(0); set => SetColor(0, value); }
        public void SetColor(int nameID, Color value) => colors[nameID] = value;
        public Color GetColor(int nameID) => colors.TryGetValue(nameID, out var c) ? c : Color.white;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        [System.NonSerialized] bool ownMaterial;

        /// <summary>A copy of the shared material for this renderer alone, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial && sharedMaterial) sharedMaterial = new Material(sharedMaterial);
                ownMaterial = true;
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownMaterial = true;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public Color startColor = Color.white, endColor = Color.white;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh = new Mesh();
    }

    public class Camera : Behaviour
    {
        public static Camera main => Engine.objects.Where(o => o.activeInHierarchy && o.CompareTag("MainCamera"))
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);
    }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public bool isPlaying { get; private set; }

        public MainModule main => new MainModule(this);
        /// <summary>
        /// Only raises isPlaying: nothing is emitted and nothing clears the flag, unlike Unity,
        /// where a system emits particles and can stop.
        /// </summary>
        public void Play() => isPlaying = true;

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) => this.system = system;
            public MinMaxGradient startColor
            {
                get => system.startColor;
                set => system.startColor = value.color;
            }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) => this.color = color;
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
