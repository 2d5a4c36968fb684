/*
 * Sets the particle system's start colour to the garden mask colour in Awake, so Garden.Instance
 * must already exist.
 */
using UnityEngine;

public class clownBallParticle : MonoBehaviour
{
    public ParticleSystem clownBallParticleSystem;
    
    private void Awake()
    {
        var main = clownBallParticleSystem.main;
        main.startColor = Garden.Instance.gardenMaskColor;
    }
}
