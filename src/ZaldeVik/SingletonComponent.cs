/*
 * Lazily finds and caches one instance of T. The first access searches every loaded object of that
 * type, including inactive objects and assets. It keeps the first one that is not null and has no
 * hide flags. Later reads return the cached instance while it is alive.
 */
using UnityEngine;

namespace ZaldeVik
{
public class SingletonComponent<T> : MonoBehaviour 
    where T : MonoBehaviour 
{
    private static T s_Instance;
    public static T Instance
    {
        get
        {
            // A destroyed Unity object compares equal to null, so a destroyed cached instance
            // triggers a new search.
            if (s_Instance != null)
            {
                return s_Instance;
            }
            else
            {
                T[] activeResources = Resources.FindObjectsOfTypeAll<T>();

                if (activeResources.Length < 1)
                {
                    return null;
                }

                for (int ii = 0; ii < activeResources.Length; ++ii)
                {
                    T resource = activeResources[ii];
                    if (resource == null)
                    {
                        continue;
                    }
                    // Objects with any hide flags, such as editor-internal or HideAndDontSave
                    // ones, are skipped.
                    if (resource.hideFlags != HideFlags.None)
                    {
                        continue;
                    }
                    s_Instance = resource;
                    break;
                }

                // If nothing qualifies, null is returned and nothing is cached, so every later
                // access searches again.
                return s_Instance;
            }
        }
    }
}
}
