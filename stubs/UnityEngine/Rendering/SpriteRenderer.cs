// Stand-in for the Unity engine (UnityEngine.CoreModule): SpriteRenderer, keeping its sprite, tint
// and flip; `ls` shows the sprite's name.
namespace UnityEngine
{
    public sealed partial class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_FlipX;

        private static readonly Material SpritesDefault = new Material("Sprites-Default");

        /// <summary>A new sprite renderer draws with the shared default sprite material, as in Unity.</summary>
        public SpriteRenderer() => material = SpritesDefault;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public bool flipX
        {
            get => m_FlipX;
            set => m_FlipX = value;
        }

        internal override string Describe() =>
            m_Sprite == null ? null : $"sprite={m_Sprite.name}" + (enabled ? "" : " (off)");
    }
}
