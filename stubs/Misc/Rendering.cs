// Stand-in for Unity's Renderer, MeshRenderer, Material and ParticleSystem (engine; not rebuilt here): nothing is drawn, state only.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Surface properties by shader property name; `color` is the main colour (_Color).
    /// </summary>
    public class Material : Object
    {
        [SerializeField] Color m_Color = Color.white;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector2> textureScales = new Dictionary<string, Vector2>();

        /// <summary>Host-made material asset (Unity makes them from a shader; there is none here).</summary>
        public Material(string name)
        {
            this.name = name;
        }

        public Material(Material source)
        {
            name = source.name;
            m_Color = source.m_Color;
            foreach (var pair in source.floats) floats[pair.Key] = pair.Value;
            foreach (var pair in source.textureScales) textureScales[pair.Key] = pair.Value;
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        /// <summary>Whether the property has been set (there is no shader here to declare it).</summary>
        public bool HasProperty(string name)
        {
            return floats.ContainsKey(name);
        }

        public float GetFloat(string name)
        {
            float value;
            return floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetTextureScale(string name, Vector2 value)
        {
            textureScales[name] = value;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_SharedMaterial;
        /// <summary>The copy this renderer made for itself; a clone makes its own.</summary>
        [System.NonSerialized] Material ownMaterial;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return m_SharedMaterial; }
            set { m_SharedMaterial = value; ownMaterial = null; }
        }

        /// <summary>
        /// As Unity: the first get copies the shared material into one this renderer alone uses
        /// (named "... (Instance)") and uses it from then on.
        /// </summary>
        public Material material
        {
            get
            {
                if ((object)ownMaterial == null || !object.ReferenceEquals(m_SharedMaterial, ownMaterial))
                {
                    ownMaterial = m_SharedMaterial != null ? new Material(m_SharedMaterial) : new Material("Default-Material");
                    ownMaterial.name += " (Instance)";
                    m_SharedMaterial = ownMaterial;
                }
                return ownMaterial;
            }
            set
            {
                m_SharedMaterial = value;
                ownMaterial = value;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        [System.NonSerialized] bool playing;

        public bool isPlaying
        {
            get { return playing && gameObject.activeInHierarchy; }
        }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
