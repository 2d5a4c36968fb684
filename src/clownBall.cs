/*
 * When destroyed during play, spawns the burst particle prefab at the ball's pose, plays the
 * "ClownBall" sound with a 0.1 s cooldown and removes the particles after 3 seconds.
 */
using UnityEngine;

public class clownBall : MonoBehaviour
{
    public GameObject clownBallParticlePrefab;

    private void OnDestroy()
    {
        // Skips the effect outside play mode, or when AudioManager is already gone.
        if (!Application.isPlaying) return;
        
        if (AudioManager.Instance == null)
            return;
        
        GameObject particleInstance = Instantiate(clownBallParticlePrefab, transform.position, transform.rotation);
        
        AudioManager.Instance.PlaySFXWithColdDown("ClownBall",0.1f);
        
        Destroy(particleInstance, 3f); 
    }
}
