/*
 * A click starts a coroutine on GameManager that spawns a random number of copies, one interval
 * apart, under Garden. The wait object is built in OnLoadInteract and shared by every mushroom
 * using this asset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 点击蘑菇随机生成多个物体的交互类
[CreateAssetMenu(menuName = "ScriptObject/MushRoomInteracts/GenerateRandomItemInteract")]
public class GenerateRandomItemInteract : IMushroomInteract
{
    public Vector3 offsetPos;
    
    public int minTimes;
    public int maxTimes;
    
    public GameObject generation;
    public float intervalTimes;
    WaitForSeconds _waitForSeconds;
    
    //加载蘑菇时执行
    public override void OnLoadInteract(GameObject mushroomInstance)
    {
        //获取每次生成的间隔
        _waitForSeconds = new WaitForSeconds(intervalTimes);
    }

    //蘑菇被点击时执行的操作
    public override void ExecuteEffect(GameObject mushroomInstance)
    {
        // Runs on GameManager, so it continues independently of OnMushroomRelease, which does
        // nothing.
        MonoSingleton<GameManager>.Instance.StartCoroutine(GenerateItems(mushroomInstance));
    }

    private IEnumerator GenerateItems(GameObject mushroomInstance)
    {
        // The integer Random.Range excludes the maximum: min 2 and max 5 give 2 to 4 spawns, and
        // equal bounds give exactly min.
        int times = UnityEngine.Random.Range(minTimes,maxTimes);
        int i = 0;
        // The wait comes before each spawn, so the first copy appears one interval after the
        // click, and every copy uses the mushroom's position at that moment.
        while (i < times)
        {
            //等待生成间隔
            yield return _waitForSeconds;
            //生成实例，位置向上方提高，规格表示为初始生成时对比原始比例的放缩
            GameObject.Instantiate(generation, 
                mushroomInstance.transform.position + offsetPos * GameObjectScaleControl.CurrentScale, 
                Quaternion.identity,
                MonoSingleton<Garden>.Instance.transform);
            i++;
        }
    }

    public override void OnMushroomRelease(GameObject mushroomInstance)
    {
    }
}
