// Stand-in for Unity's render pipeline core package (UnityEngine.Rendering): Volume, VolumeProfile,
// VolumeComponent and the float parameters that src reads and writes. Nothing is rendered; the
// values are kept. GameScene makes a profile with `ScriptableObject.CreateInstance<VolumeProfile>()`
// and `profile.Add<ColorAdjustments>()`, and hands it to `Volume.profile`.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public partial class Volume : MonoBehaviour
    {
        [SerializeField] private VolumeProfile m_Profile;

        public VolumeProfile profile
        {
            get => m_Profile;
            set => m_Profile = value;
        }
    }

    public partial class VolumeProfile : ScriptableObject
    {
        [SerializeField] private List<VolumeComponent> components = new List<VolumeComponent>();

        /// <summary>Adds an override of type T to the profile and returns it.</summary>
        public T Add<T>() where T : VolumeComponent
        {
            var component = CreateInstance<T>();
            components.Add(component);
            return component;
        }

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (var c in components)
            {
                if (c is T found)
                {
                    component = found;
                    return true;
                }
            }
            component = null;
            return false;
        }
    }

    public partial class VolumeComponent : ScriptableObject
    {
    }

    [Serializable]
    public partial class FloatParameter
    {
        [SerializeField] private float m_Value;

        public FloatParameter(float value) => m_Value = value;

        public virtual float value
        {
            get => m_Value;
            set => m_Value = value;
        }
    }

    /// <summary>A float kept between min and max.</summary>
    [Serializable]
    public partial class ClampedFloatParameter : FloatParameter
    {
        [SerializeField] private float m_Min, m_Max;

        public ClampedFloatParameter(float value, float min, float max) : base(value)
        {
            m_Min = min;
            m_Max = max;
        }

        public override float value
        {
            get => base.value;
            set => base.value = Mathf.Clamp(value, m_Min, m_Max);
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public sealed partial class ColorAdjustments : VolumeComponent
    {
        public FloatParameter postExposure = new FloatParameter(0f);
        public ClampedFloatParameter contrast = new ClampedFloatParameter(0f, -100f, 100f);
    }

    public sealed partial class Bloom : VolumeComponent
    {
    }

    public sealed partial class Vignette : VolumeComponent
    {
    }
}
