/*
 * Each click asks AudioManager to play the sound named audioName, passing 0.1 as the cooldown
 * value; load and release do nothing.
 */
using UnityEngine;

// 点击蘑菇播放音效的交互类
[CreateAssetMenu(menuName = "ScriptObject/MushRoomInteracts/AudioInteract")]
public class AudioInteract : IMushroomInteract
{
    public string audioName;

    public override void OnLoadInteract(GameObject mushroomInstance)
    {

        
    }

    //蘑菇被点击时执行的操作
    public override void ExecuteEffect(GameObject mushroomInstance)
    {
        MonoSingleton<AudioManager>.Instance.PlaySFXWithColdDown(audioName, 0.1f);
    }
    public override void OnMushroomRelease(GameObject mushroomInstance)
    {
    }
}
