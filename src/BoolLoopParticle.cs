/*
 * Gives each mushroom instance its own particle effect that turns on or off with each interaction.
 * OnLoadInteract spawns the particle as a child of the mushroom and subscribes to the mushroom's
 * OnPlace event so the particle re-sorts above the sprite whenever the mushroom is placed.
 * ExecuteEffect flips the emitting state. OnMushroomRelease unsubscribes and destroys the
 * particle. Because one asset serves many mushrooms, the three dictionaries keyed by instance hold
 * all per-mushroom state and must stay in step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ScriptObject/MushRoomInteracts/BoolLoopParticle")]
public class BoolLoopParticle : IMushroomInteract
{
    public Vector3 offsetPos;
    public ParticleSystem mushroomParticleSystem;
    /// <summary>
    /// These three maps share the same keys: an entry is added to each on load and removed from
    /// each on release.
    /// </summary>
    Dictionary<GameObject, ParticleSystem> particleSystems = new Dictionary<GameObject, ParticleSystem>();
    Dictionary<GameObject, Action<GameObject>> onPlaceActions = new Dictionary<GameObject, Action<GameObject>>();
    Dictionary<GameObject, MushRoom> mushrooms = new Dictionary<GameObject, MushRoom>();
    public override void OnLoadInteract(GameObject mushroomInstance)
    {
        mushrooms[mushroomInstance] = mushroomInstance.GetComponent<MushRoom>();
        // The offset is scaled by the current global scale, and parenting to the mushroom makes
        // the effect follow it.
        var particle = Instantiate(mushroomParticleSystem.gameObject, mushroomInstance.transform.position + offsetPos * GameObjectScaleControl.CurrentScale, Quaternion.identity, mushroomInstance.transform);
        particleSystems[mushroomInstance] = particle.GetComponent<ParticleSystem>();
        // The lambda captures mushroomInstance and looks up the dictionaries when it runs, so it
        // reads the current entries rather than copies.
        var onPlace = new Action<GameObject>(obj =>
        {
            var renderer = particleSystems[mushroomInstance].GetComponent<Renderer>();
            renderer.sortingLayerID = mushrooms[mushroomInstance].mushRoomSprite.sortingLayerID;
            // Places the particle topmostSort orders above the mushroom sprite, on the same
            // sorting layer.
            renderer.sortingOrder = mushrooms[mushroomInstance].mushRoomSprite.sortingOrder + MushRoom.topmostSort;
        });
        // The delegate is stored so that release can remove the exact same instance from OnPlace.
        onPlaceActions[mushroomInstance] = onPlace;
        mushrooms[mushroomInstance].dragObjectController.OnPlace += onPlace;
    }

    public override void ExecuteEffect(GameObject mushroomInstance)
    {
        if (particleSystems.TryGetValue(mushroomInstance, out ParticleSystem particleSystem))
        {
            // Calling Stop while emitting and Play otherwise makes repeated interactions alternate
            // between on and off.
            if (particleSystem.isEmitting)
            {
                particleSystem.Stop();
            }
            else
            {
                particleSystem.Play();
            }
        }
    }
    
    public override void OnMushroomRelease(GameObject mushroomInstance)
    {
        if (particleSystems.TryGetValue(mushroomInstance,out ParticleSystem particleSystem))
        {
            // Unsubscribing before removing the entries keeps OnPlace from later calling a lambda
            // whose lookups would no longer find the instance.
            mushrooms[mushroomInstance].dragObjectController.OnPlace -= onPlaceActions[mushroomInstance];
            Destroy(particleSystem.gameObject);
            particleSystems.Remove(mushroomInstance);
            onPlaceActions.Remove(mushroomInstance);
            mushrooms.Remove(mushroomInstance);
        }
    }
}
