/*
 * At load, creates one hidden copy of generation for each mushroom. Clicks toggle its active
 * state, and each time it is shown it is placed again above the mushroom. Release destroys the
 * copy and forgets the entry, and clicks on an instance that was never loaded do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

// 点击蘑菇切换生成物体显示的交互类
[CreateAssetMenu(menuName = "ScriptObject/MushRoomInteracts/GenerateOneBoolInteract")]
public class GenerateOneBoolInteract : IMushroomInteract
{
    public Vector3 offsetPos;
    public GameObject generation;
    
    //用于存储每个蘑菇实例运行时数据的字典
    private Dictionary<GameObject, MushroomRuntimeData> runtimeDataMap = new();
    //存储蘑菇运行时数据的类
    protected class MushroomRuntimeData
    {
        //标记内部是否为生成状态
        public bool isGenerated;
        //生成物体引用
        public GameObject generation;
    }
    
    //加载蘑菇时执行，预先生成隐藏的物体
    public override void OnLoadInteract(GameObject mushroomInstance)
    {
        var data = new MushroomRuntimeData();
        var instancePos = mushroomInstance.transform.position + offsetPos * GameObjectScaleControl.CurrentScale;
        // Parented under Garden, not the mushroom, so the copy does not follow the mushroom;
        // showing it therefore repositions it.
        data.generation = GameObject.Instantiate(generation,instancePos, Quaternion.identity,MonoSingleton<Garden>.Instance.transform);
        // Starts hidden, and isGenerated mirrors the active state from here on.
        data.generation.gameObject.SetActive(false);
        data.isGenerated = false;
        runtimeDataMap[mushroomInstance] = data;
    }

    //蘑菇被点击时执行的操作
    public override void ExecuteEffect(GameObject mushroomInstance)
    {
        //尝试从字典中获取该蘑菇实例对应的运行时数据
        if (runtimeDataMap.TryGetValue(mushroomInstance, out var data))
        {
            //打印交互监测
            Debug.Log("GenerateOneBoolInteract");
            //如果物体当前已显示
            if (data.isGenerated)
            {
                //两步处理，隐藏物体，标记数据
                data.generation.gameObject.SetActive(false);
                data.isGenerated = false;
            }
            else
            {
                //两步处理，显示物体，标记数据，并将物体重置到蘑菇上方的偏移位置
                data.generation.gameObject.SetActive(true);
                data.isGenerated = true;
                // Uses the mushroom's current position and scale, so a moved mushroom or a changed
                // scale is picked up. Example: offset (0,0.5,0) at scale 2 puts it 1 unit above.
                data.generation.transform.position = mushroomInstance.transform.position +
                                                     offsetPos * GameObjectScaleControl.CurrentScale;
                // Rotation is reset along with position each time the copy is shown.
                data.generation.transform.rotation = Quaternion.identity;
            }
        }
    }
    //蘑菇离开时执行，销毁生成的物体
    public override void OnMushroomRelease(GameObject mushroomInstance)
    {
        //尝试从字典中获取该蘑菇实例对应的运行时数据
        if (runtimeDataMap.TryGetValue(mushroomInstance, out var data))
        {
            //后面进行交互物体的效果摧毁
            GameObject.Destroy(data.generation);
            //从字典中移除该蘑菇实例的运行时数据
            runtimeDataMap.Remove(mushroomInstance);
        }
    }
}
