using UnityEngine;

/// <summary>
/// Particle-based light effect; color changes are pushed into live particles as well as future
/// ones.
/// </summary>
public class TyndallCircle : SceneEffect
{
    public ParticleSystem tyndallCircleParticles;
    /// <summary>
    /// Live particles for recoloring; GetParticles fills at most the buffer length, so
    /// SetEffectColor grows it until every live particle fits.
    /// </summary>
    private ParticleSystem.Particle[] _currentParticles = new ParticleSystem.Particle[5];

    public override void EnterEffect()
    {
        //do nothing
    }

    public override void PlayEffect()
    {
        tyndallCircleParticles.Play();
    }
    
    public override void UpdateEffect()
    {
        //Do nothing
    }

    public override void StopEffect()
    {
        tyndallCircleParticles.Stop();
    }

    public override void ExitEffect()
    {
        Destroy(gameObject);
    }

    public override void SetEffectColor(Color color)
    {
        // 获取当前现有的粒子
        int particleCount = tyndallCircleParticles.GetParticles(_currentParticles);
        while (particleCount == _currentParticles.Length)
        {
            _currentParticles = new ParticleSystem.Particle[_currentParticles.Length * 2];
            particleCount = tyndallCircleParticles.GetParticles(_currentParticles);
        }

        // 更新每个粒子的颜色
        for (int i = 0; i < particleCount; i++)
        {
            _currentParticles[i].startColor = color;
        }

        // 将修改后的粒子应用回粒子系统
        tyndallCircleParticles.SetParticles(_currentParticles, particleCount);
        
        var main = tyndallCircleParticles.main;
        // The main module start color covers particles emitted after this call.
        main.startColor = color;
    }

    public override void SetOrderLayer(int orderLayer)
    {
        //Do Nothing
    }
}
