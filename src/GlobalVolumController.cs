/*
 * Drives URP post-processing at runtime. Awake finds the Volume on the same object, registers this
 * controller with the Garden singleton, and fetches the Bloom, Vignette and ColorAdjustments
 * overrides from the profile. SetGlobalData then pushes a day-time data set's contrast and
 * post-exposure through the properties.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class GlobalVolumController : MonoBehaviour {
    private Volume _globalVolume;
    private Bloom _bloom;
    private Vignette _vignette;
    private ColorAdjustments _colorAdjustments;
    private void Awake() {
        _globalVolume = GetComponent<Volume>();
        MonoSingleton<Garden>.Instance.gvController = this;
        // TryGet leaves the field null when the profile lacks that override, so Contrast and
        // PostExposure need a ColorAdjustments override to exist.
        _globalVolume.profile.TryGet(out _bloom);
        _globalVolume.profile.TryGet(out _vignette);
        _globalVolume.profile.TryGet(out _colorAdjustments);
    }

    public void SetGlobalData(DayTimeEffectVolumeData dayTimeEffectVolume) {
        Contrast = dayTimeEffectVolume.contrast;
        PostExposure = dayTimeEffectVolume.postExposure;
    }

    public float Contrast {
        get => _colorAdjustments.contrast.value;
        set => _colorAdjustments.contrast.value = value;
    }

    public float PostExposure {
        get => _colorAdjustments.postExposure.value;
        set => _colorAdjustments.postExposure.value = value;
    }
}
