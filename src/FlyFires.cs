/*
 * Firefly particle effect run through the SceneEffect hooks. On entry it binds the garden's ground
 * trigger as collider 0 of the particle trigger. Play and stop start and halt emission, and exit
 * destroys the object.
 */
using UnityEngine;

public class FlyFires : SceneEffect
{
    public ParticleSystem fireflyParticles;

    public override void EnterEffect()
    {
        fireflyParticles.trigger.SetCollider(0, MonoSingleton<Garden>.Instance.groundTrigger);
    }

    public override void PlayEffect()
    {
        fireflyParticles.Play();
    }

    public override void UpdateEffect()
    {
    }

    public override void StopEffect()
    {
        fireflyParticles.Stop();
    }

    public override void ExitEffect()
    {
        Destroy(gameObject);
    }

    public override void SetEffectColor(Color color)
    {
    }

    public override void SetOrderLayer(int orderLayer)
    {
    }
}
