using UnityEngine;

/// <summary>
/// Base for scene managers: one live instance reachable through Instance. Instance is taken in
/// Awake, or looked up in the scene when asked for earlier; it is never created, and reads as null
/// once the object is destroyed.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            // Unity null: a destroyed instance is looked up again (and is gone when the scene closes).
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }

            return _instance;
        }
    }

    public static bool HasInstance => Instance != null;

    protected virtual void Awake()
    {
        _instance = this as T;
    }
}
