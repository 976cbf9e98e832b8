using UnityEngine;

namespace ZaldeVik
{
/// <summary>
/// Like SingletonComponent, but when there is no instance a new object holding a new T is made.
/// </summary>
public class GuaranteedSingletonComponent<T> : SingletonComponent<T>
    where T : MonoBehaviour
{
    public static new T Instance
    {
        get
        {
            T instance = SingletonComponent<T>.Instance;
            if (instance == null)
            {
                GameObject go = new GameObject(typeof(T).Name);
                instance = go.AddComponent<T>();
            }
            return instance;
        }
    }
}
}
