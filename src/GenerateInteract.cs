/*
 * Each click spawns one copy of generation at the mushroom position plus the scaled offset,
 * parented under Garden. For example, offset (0,1,0) at scale 2 gives 2 units above. Copies are
 * not tracked, so release leaves them in place.
 */
using UnityEngine;

// 点击蘑菇生成物体的交互类
[CreateAssetMenu(menuName = "ScriptObject/MushRoomInteracts/GenerateOneInteract")]
public class GenerateInteract : IMushroomInteract
{
    public Vector3 offsetPos;
    public GameObject generation;

    public override void OnLoadInteract(GameObject mushroomInstance)
    {

        
    }

    //蘑菇被点击时执行的操作
    public override void ExecuteEffect(GameObject mushroomInstance)
    {
        var instancePos = mushroomInstance.transform.position + offsetPos * GameObjectScaleControl.CurrentScale;
        GameObject.Instantiate(generation,instancePos,Quaternion.identity,MonoSingleton<Garden>.Instance.transform);
    }
    public override void OnMushroomRelease(GameObject mushroomInstance)
    {
    }
}
