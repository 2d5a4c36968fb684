/*
 * Replaces a mushroom's animator controller with a per-instance override copy while this stage is
 * active, and drives a click trigger plus a random sleep state on interaction. OnLoadInteract
 * saves the original controller, builds and assigns the override and resets the animator.
 * ExecuteEffect fires Click and toggles sleep. OnMushroomRelease restores and frees the
 * controller. Per-instance state lives in runtimeDataMap.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptObject/MushRoomInteracts/Mushroom_4level_14_Anim")]
public class Mushroom_4level_14_Anim : IMushroomInteract
{
    /// <summary>
    /// Parameter hashes computed once for each asset instance, not for each mushroom.
    /// </summary>
    int Click = Animator.StringToHash("Click");
    int IsSleep = Animator.StringToHash("IsSleep");
    
    public RuntimeAnimatorController controller;
    /// <summary>
    /// One entry per mushroom. It holds the sleep flag and the controllers needed to undo the swap.
    /// </summary>
    Dictionary<GameObject, MushroomRuntimeData> runtimeDataMap = new Dictionary<GameObject, MushroomRuntimeData>();
    
    public override void OnLoadInteract(GameObject mushroomInstance)
    {
        var mushroomInteractData = new MushroomRuntimeData();
        mushroomInteractData.animator = mushroomInstance.GetComponent<Animator>();
        // Saved before anything is replaced so release can restore it.
        mushroomInteractData.originalController = mushroomInteractData.animator.runtimeAnimatorController;
        // Builds a fresh override for each mushroom instead of assigning the shared asset, so its
        // state and overrides belong only to that mushroom.
        if (controller is AnimatorOverrideController aoc)
        {
            // 创建一个新的AnimatorOverrideController基于原始的controller
            mushroomInteractData.overrideController = new AnimatorOverrideController(aoc.runtimeAnimatorController);
            
            // 获取原始Controller中的所有AnimationClip
            List<KeyValuePair<AnimationClip, AnimationClip>> overrides = new List<KeyValuePair<AnimationClip, AnimationClip>>();
            // Copies each clip pair from the configured override into the new one, so the copy
            // plays the same replacement clips.
            aoc.GetOverrides(overrides);
            
            // 应用到新的Controller中
            mushroomInteractData.overrideController.ApplyOverrides(overrides);
            
            // 将覆盖后的Controller赋值给Animator
            mushroomInteractData.animator.runtimeAnimatorController = mushroomInteractData.overrideController;
        }
        else
        {
            // 如果不是OverrideController，直接创建新的OverrideController
            mushroomInteractData.overrideController = new AnimatorOverrideController(controller);
            mushroomInteractData.animator.runtimeAnimatorController = mushroomInteractData.overrideController;
        }
        
        // 重置Animator
        mushroomInteractData.animator.enabled = true;
        // Rebind followed by a zero-length Update resets bindings and parameters so the new
        // controller's starting state applies in this frame.
        mushroomInteractData.animator.Rebind();
        mushroomInteractData.animator.Update(0f);
        runtimeDataMap[mushroomInstance] = mushroomInteractData;
        
    }

    public override void ExecuteEffect(GameObject mushroomInstance)
    {
        if (runtimeDataMap.TryGetValue(mushroomInstance, out MushroomRuntimeData mushroomInteractData))
        {
            // Click fires on every interaction, whether or not the mushroom is asleep.
            mushroomInteractData.animator.SetTrigger(Click);
            // A sleeping mushroom always wakes on the next interaction.
            if (mushroomInteractData.isSleep)
            {
                mushroomInteractData.animator.SetBool(IsSleep, false);
                mushroomInteractData.isSleep = false;
            }
            else
            {
                // The integer Random.Range gives 0 to 99, and values 0 to 10 pass, so an awake
                // mushroom falls asleep with an 11 in 100 chance.
                if(UnityEngine.Random.Range(0,100) <= 10)
                {
                    mushroomInteractData.animator.SetBool(IsSleep, true);
                    mushroomInteractData.isSleep = true;
                }
            }
        }
        
    }

    public override void OnMushroomRelease(GameObject mushroomInstance)
    {
        if (runtimeDataMap.TryGetValue(mushroomInstance, out MushroomRuntimeData mushroomInteractData))
        {
            // Puts the controller saved at load back in place and destroys the one made at load
            // before the entry is dropped.
            mushroomInteractData.animator.runtimeAnimatorController = mushroomInteractData.originalController;
            Destroy(mushroomInteractData.overrideController);
            runtimeDataMap.Remove(mushroomInstance);
        }
        
    }
    
    /// <summary>
    /// Per-mushroom state for this interaction. isSleep mirrors the IsSleep animator bool.
    /// </summary>
    private class MushroomRuntimeData
    {
        public bool isSleep;
        public Animator animator;
        public RuntimeAnimatorController originalController;   // 缓存原始 Controller
        public AnimatorOverrideController overrideController;      // 缓存生成的覆盖 Controller
    }
}
