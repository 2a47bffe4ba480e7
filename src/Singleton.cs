/*
 * Lazily finds a scene component of type T on the first GetInstance call and caches it; returns
 * null if none exists.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T instance;
    public static T GetInstance {
        get {
            if (instance == null) {
                instance = FindObjectOfType(typeof(T)) as T;
                if (instance == null) {
                    return null;
                }
            }
            return instance;
        }
    }

}
