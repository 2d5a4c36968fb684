/*
 * Wraps a Light2D on the same object. Awake switches it off, and OpenLight and CloseLight switch
 * it while keeping isLighting in step. The setters change position, intensity, outer radius and
 * colour without turning the light on or off.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class MushroomLight : MonoBehaviour
{
    public bool isLighting;

    private Light2D _mushroomLight;

    private void Awake()
    {
        _mushroomLight = GetComponent<Light2D>();
        
        // Every light starts off until OpenLight is called.
        _mushroomLight.enabled = false;
    }

    public void SetLightLocalPos(Vector3 pos)
    {
        this.transform.localPosition = pos;
    }

    public void SetLightIntensity(float intensity)
    {
        _mushroomLight.intensity = intensity;
    }
    
    public void SetOuterRadius(float radius)
    {
        _mushroomLight.pointLightOuterRadius = radius;
    }
    
    public void SetLightColor(Color color)
    {
        _mushroomLight.color = color;
    }
    
    /// <summary>
    /// 关闭光源
    /// </summary>
    public void CloseLight()
    {
        _mushroomLight.enabled = false;
        isLighting = false;
    }
    /// <summary>
    /// 激活光源
    /// </summary>
    public void OpenLight()
    {
        _mushroomLight.enabled = true;
        isLighting = true;
    }
}
