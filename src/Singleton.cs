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
