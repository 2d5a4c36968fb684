/*
 * Drives a light board that the player switches on and off by clicking. It lights only when it is
 * switched on and it is night. At Start, all the ornament's sprite renderers share this object's
 * material, and that material gets the shine texture and color. While lit, a one-shot coroutine
 * waits a random 2 to 5 seconds by default, then plays a single or double twinkle animation with a
 * sound. The board subscribes to garden time events so that dusk lights it and day darkens it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Random = UnityEngine.Random;

public class OrnamentLightBorad : MonoBehaviour
{
    public Texture2D shineTexture;
    
    [ColorUsage(false, true)]
    public Color shineColor = Color.white;

    [SerializeField] private Light2D light;
    [SerializeField] private  float minColdDownDuration = 2;
    [SerializeField] private  float maxColdDownDuration = 5;
    private Ornament _ornament;
    private Material _material;

    [SerializeField] private Animator _animator;
    private bool isOpen;
    private void Awake()
    {
        _ornament = GetComponent<Ornament>();
        _material = GetComponent<SpriteRenderer>().material;
        _animator = GetComponent<Animator>();
    }

    private void Start()
    {
        foreach (var spriteRenderer in _ornament.ornamentSpriteRenderers)
        {
            spriteRenderer.material = _material;
        }
        _material.SetTexture("_ShineTexture", shineTexture);
        _material.SetColor("_ShineColor", shineColor);
        // isOpen starts false, so this call has no effect until the board is clicked on.
        if (Garden.Instance.IsAtNight())
        {
            TurnOnLight(true);
        }
        Garden.Instance.OnChangeTimeFinished += TurnOnLight;
        Garden.Instance.OnChangeTime += TurnOffLight;
    }

    private void OnMouseDown()
    {
        if (GameManager.Instance.cameraController.gameObjectCheck.isPointerOverUI)
            return;
        if (isOpen)
        {
            // TurnOffLight returns early when isOpen is false, so it runs before the flag is
            // cleared.
            TurnOffLight(false);
            isOpen = false;
            AudioManager.Instance.PlaySFX("LightBoardClose", false, null);
        }
        else
        {
            // The flag is set first for the same reason: TurnOnLight ignores closed boards.
            isOpen = true;
            TurnOnLight(Garden.Instance.IsAtNight());
            AudioManager.Instance.PlaySFX("LightBoardOpen", false, null);
        }
    }
    
    public void StartAnimColdDown()
    {
        StartCoroutine(AnimationColdDown(Random.Range(minColdDownDuration,maxColdDownDuration)));
    }
    
    private IEnumerator AnimationColdDown(float colDownDuration)
    {
        // Does nothing if the light is off when it starts. Each call plays at most one twinkle and
        // does not repeat itself.
        if(!light.enabled)
            yield break;
        yield return new WaitForSeconds(colDownDuration);
        var neddPlayAnimTwice = Random.Range(0f, 1f);
        // A draw below 0.5 plays the twice animation, otherwise the once animation, so each is
        // equally likely.
        _animator.Play(neddPlayAnimTwice < 0.5f ? "OrnamentLightBoardTwice" : "OrnamentLightBoardOnce");
        AudioManager.Instance.PlaySFX("LightBoardTwinkle", false, null);
    }
    
    
    private void TurnOnLight(bool isNight)
    {
        // Lights up only when it is night and the board is switched on.
        if(!isNight)
            return;
        if(!isOpen)
            return;
        light.enabled = true;
        _animator.SetBool("isLight",true);
        _material.SetFloat("_ShineTextureAlpha", 1);
        StartAnimColdDown();
    }

    private void TurnOffLight(bool isNight)
    {
        if(isNight)
            return;
        if(!isOpen)
            return;
        light.enabled = false;
        _animator.SetBool("isLight",false);
        _material.SetFloat("_ShineTextureAlpha", 0);
        // Cancels any pending twinkle, so it cannot play after the light is off.
        StopAllCoroutines();
    }

    private void OnDestroy()
    {
        // If the garden singleton is gone, unsubscribing is skipped.
        if(!Garden.HasInstance)
            return;
        Garden.Instance.OnChangeTimeFinished -= TurnOnLight;
        Garden.Instance.OnChangeTime -= TurnOffLight;
    }
}
