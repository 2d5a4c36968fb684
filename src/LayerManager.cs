using UnityEngine;

/// <summary>
/// Layer indices the scripts compare a GameObject's layer with.
/// </summary>
public static class LayerManager
{
    /// <summary>
    /// The layer of the main ground that mushrooms, the wood box and the frog stand on.
    /// </summary>
    public static int GroundLayer => LayerMask.NameToLayer("MainGround");
}
