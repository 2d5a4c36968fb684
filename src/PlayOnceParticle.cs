/*
 * Spawns a particle effect under each mushroom on load and plays it once per interaction. If
 * isApplySceneColor is set, the particle starts with the garden's mask colour and is added to the
 * garden's list of scene particles, and release removes it from that list before the particle is
 * destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ScriptObject/MushRoomInteracts/PlayOnceParticle")]
public class PlayOnceParticle : IMushroomInteract
{
    public bool isApplySceneColor = false;
    public Vector3 offsetPos;
    public ParticleSystem mushroomParticleSystem;
    
 
    /// <summary>
    /// Particle instance for each mushroom, filled on load and cleared on release.
    /// </summary>
    Dictionary<GameObject, ParticleSystem> particleSystems = new Dictionary<GameObject, ParticleSystem>();
    public override void OnLoadInteract(GameObject mushroomInstance)
    {
        // The offset is scaled by the current global scale, and parenting to the mushroom makes
        // the effect follow it.
        var particle = Instantiate(mushroomParticleSystem.gameObject, mushroomInstance.transform.position + offsetPos * GameObjectScaleControl.CurrentScale, Quaternion.identity, mushroomInstance.transform);
        var particleSystem = particle.GetComponent<ParticleSystem>();
        if (isApplySceneColor)
        {
            // The effect joins the garden's shared particle list so it can be adjusted together
            // with other scene particles.
            MonoSingleton<Garden>.Instance.otherParticleSystemsInScene.Add(particleSystem);
            var main = particleSystem.main;
            // Sets the starting colour once at load from the garden's current mask colour.
            main.startColor = MonoSingleton<Garden>.Instance.gardenMaskColor;
        }
        particleSystems[mushroomInstance] = particleSystem;
    }

    public override void ExecuteEffect(GameObject mushroomInstance)
    {
        if (particleSystems.TryGetValue(mushroomInstance, out ParticleSystem particleSystem))
        {
            particleSystem.Play();
        }
    }
    
    public override void OnMushroomRelease(GameObject mushroomInstance)
    {
        if (particleSystems.TryGetValue(mushroomInstance,out ParticleSystem particleSystem))
        {
            if (isApplySceneColor)
            {
                // Must match the Add on load, or the garden list keeps a reference to a destroyed
                // particle.
                MonoSingleton<Garden>.Instance.otherParticleSystemsInScene.Remove(particleSystems[mushroomInstance]);
            }
            Destroy(particleSystem.gameObject);
            particleSystems.Remove(mushroomInstance);
        }
    }
}
