/*
 * Interaction whose three hooks are empty, so using it adds no behaviour.
 */
using UnityEngine;

public class MushroomLightInteract: IMushroomInteract
{
    public override void OnLoadInteract(GameObject mushroomInstance)
    {
        
    }

    public override void ExecuteEffect(GameObject mushroomInstance)
    {
        
    }

    public override void OnMushroomRelease(GameObject mushroomInstance)
    {
    }
}
