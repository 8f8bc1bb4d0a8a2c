using UnityEngine;
using Sirenix.OdinInspector;

public abstract class Singleton : SerializedMonoBehaviour
{
    /// <summary>
    /// Stays true once OnApplicationQuit has run, for teardown checks.
    /// </summary>
    public static bool Quitting { get; private set; }
    void OnApplicationQuit()
    {
        Quitting = true;
    }
}

/// <summary>
/// Instance is the active T in the loaded scenes, looked up on first use and again once the cached
/// one is destroyed; null when there is none and after quitting starts.
/// </summary>
public abstract class Singleton<T> : Singleton where T : MonoBehaviour
{
    private static T instance;
    public static T Instance
    {
        get
        {
            if (Quitting)
                return null;
            // Unity's == treats a destroyed object as null, so a destroyed cache is searched again.
            if (instance == null)
                instance = FindObjectOfType<T>();
            return instance;
        }
    }
}
