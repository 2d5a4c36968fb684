/*
 * Base for scene effects run by SceneEffectController, which calls these hooks, sets isPlaying and
 * lcPosition, and selects effects by effectEnum.
 */
using UnityEngine;

public abstract class SceneEffect : MonoBehaviour
{
    protected Color _effectColor = Color.white;
    
    public bool isPlaying;
    public Vector3 lcPosition;
    public EffectEnum effectEnum;
    public abstract void EnterEffect();
    public abstract void PlayEffect();
    public abstract void UpdateEffect();
    public abstract void StopEffect();
    public abstract void ExitEffect();
    public abstract void SetEffectColor(Color color);
    public abstract void SetOrderLayer(int orderLayer);
}
