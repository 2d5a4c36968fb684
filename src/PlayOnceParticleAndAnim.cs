/*
 * Same lifecycle as PlayOnceParticle, but each interaction also fires the base Interact trigger on
 * an Animator found on the spawned particle object. The particle and animator are stored together
 * per mushroom, scene-colour registration is optional and undone on release, and destroying the
 * spawned object removes both.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ScriptObject/MushRoomInteracts/PlayOnceParticleAndAnim")]
public class PlayOnceParticleAndAnim : IMushroomInteract
{
    public bool isApplySceneColor = false;
    public Vector3 offsetPos;
    public ParticleSystem mushroomParticleSystem;
 
    /// <summary>
    /// Per-mushroom pair of particle and animator, keyed by instance.
    /// </summary>
    Dictionary<GameObject, ParticleWithAnim> _particleSystems = new Dictionary<GameObject, ParticleWithAnim>();
    
    /// <summary>
    /// Groups the two components from one spawned object so they can be looked up once.
    /// </summary>
    public class ParticleWithAnim
    {
        public ParticleSystem interactParticleSystem;
        public Animator interactAnimator;
    }
    
    public override void OnLoadInteract(GameObject mushroomInstance)
    {
        var particle = Instantiate(mushroomParticleSystem.gameObject, mushroomInstance.transform.position + offsetPos * GameObjectScaleControl.CurrentScale, Quaternion.identity, mushroomInstance.transform);
        var particleSystem = particle.GetComponent<ParticleSystem>();
        // Adds the effect to the garden's shared particle list and starts it with the garden's
        // mask colour, as in PlayOnceParticle.
        if (isApplySceneColor)
        {
            MonoSingleton<Garden>.Instance.otherParticleSystemsInScene.Add(particleSystem);
            var main = particleSystem.main;
            main.startColor = MonoSingleton<Garden>.Instance.gardenMaskColor;
        }
        _particleSystems[mushroomInstance] = new ParticleWithAnim()
        {
            interactParticleSystem = particleSystem,
            interactAnimator = particle.GetComponent<Animator>()
        };
    }

    public override void ExecuteEffect(GameObject mushroomInstance)
    {
        if (_particleSystems.TryGetValue(mushroomInstance, out ParticleWithAnim particleWithAnim))
        {
            particleWithAnim.interactParticleSystem.Play();
            // Uses the "interact" hash defined in IMushroomInteract.
            particleWithAnim.interactAnimator.SetTrigger(Interact);
        }
    }
    
    public override void OnMushroomRelease(GameObject mushroomInstance)
    {
        if (_particleSystems.TryGetValue(mushroomInstance,out ParticleWithAnim particleWithAnim))
        {
            if (isApplySceneColor)
            {
                // Removes the entry added on load when scene colour is in use.
                MonoSingleton<Garden>.Instance.otherParticleSystemsInScene.Remove(particleWithAnim.interactParticleSystem);
            }
            // The animator sits on the same object, so it is destroyed along with the particle.
            Destroy(particleWithAnim.interactParticleSystem.gameObject);
            _particleSystems.Remove(mushroomInstance);
        }
    }
}
