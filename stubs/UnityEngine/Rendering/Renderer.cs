// Stand-in for the Unity engine (UnityEngine.CoreModule): Renderer, the drawing state every renderer
// keeps (enabled, sorting layer and order, material). Nothing is drawn.
namespace UnityEngine
{
    public partial class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private int m_SortingLayerID;
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private Material m_Material;

        /// <summary>The copy that reading `material` made for this renderer alone.</summary>
        private Material _instance;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public int sortingLayerID
        {
            get => m_SortingLayerID;
            set => m_SortingLayerID = value;
        }

        public int sortingOrder
        {
            get => m_SortingOrder;
            set => m_SortingOrder = value;
        }

        /// <summary>Reading gives this renderer its own copy of its material, as in Unity.</summary>
        public Material material
        {
            get
            {
                if (m_Material != null && !ReferenceEquals(m_Material, _instance))
                {
                    _instance = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    m_Material = _instance;
                }
                return m_Material;
            }
            set => m_Material = value;
        }
    }
}
