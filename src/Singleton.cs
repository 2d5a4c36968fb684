/*
 * Lazily creates one shared T on first access to Instance; double-checked locking lets concurrent
 * first calls create only one.
 */
using System;

public class Singleton<T> where T : class, new() {
    private static readonly object lockObj = new object();
    private static volatile T instance;

    public static T Instance {
        get {
            if (instance == null) {
                lock (lockObj) {
                    instance ??= Activator.CreateInstance<T>();
                }
            }
            return instance;
        }
    }
    protected Singleton() {}

}
