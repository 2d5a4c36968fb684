/*
 * Reuses AnimalBase objects through queues keyed by runtime class name. SpawnAnimal dequeues an
 * object or instantiates a new one, places and activates it, runs the caller's callback and then
 * OnSpawn. ReleaseAnimal deactivates the object, calls OnRecycle, reparents it and enqueues it. A
 * queue is created only on the first spawn of a class, so release only pools classes that were
 * already spawned here.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimalPool : MonoSingleton<AnimalPool>
{
    public Transform animalParent;
    
    private Dictionary<string, Queue<AnimalBase>> _pools = new Dictionary<string, Queue<AnimalBase>>();

    protected override void Awake()
    {
        base.Awake();
    }

    public AnimalBase SpawnAnimal(AnimalBase prefab, Vector3 position, System.Action<AnimalBase> callback = null)
    {
        // The key is the concrete class name, so different prefabs of the same class share one
        // queue, and a dequeued object may come from any of them.
        string typeName = prefab.GetType().Name;
        
        if (!_pools.ContainsKey(typeName))
        {
            _pools[typeName] = new Queue<AnimalBase>();
        }
        
        AnimalBase animal;
        
        if (_pools[typeName].Count > 0)
        {
            animal = _pools[typeName].Dequeue();
        }
        else
        {
            animal = Instantiate(prefab);
            // Parented without keeping world position; the next line then sets the exact world
            // position.
            animal.transform.SetParent(animalParent, false);
        }
        
        animal.transform.position = position;
        animal.gameObject.SetActive(true);

        // The callback runs before OnSpawn, so data it sets is visible to OnSpawn.
        callback?.Invoke(animal);
        
        // 调用IReusableObject接口的OnSpawn方法
        if (animal is IReusableObject reusableObject)
        {
            reusableObject.OnSpawn();
        }
        
        return animal;
    }
    
    public void ReleaseAnimal(AnimalBase animal)
    {
        // A null animal is ignored.
        if (animal == null) return;
        
        string typeName = animal.GetType().Name;
        
        // If no queue exists for the class, the animal is left untouched and stays active.
        if (_pools.ContainsKey(typeName))
        {
            animal.gameObject.SetActive(false);
            
            // 调用IReusableObject接口的OnRecycle方法
            if (animal is IReusableObject reusableObject)
            {
                reusableObject.OnRecycle();
            }
            
            animal.transform.SetParent(animalParent, false);
            _pools[typeName].Enqueue(animal);
        }
    }
}
