/*
 * Gives a component type one static instance, so other code can reach it through Instance.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    // Public fields

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                // If nothing has claimed the slot yet, the first object of type T in the scene is
                // taken; null is returned when none exists.
                _instance = FindObjectOfType(typeof(T)) as T;
                if (_instance == null)
                {
                    return null;
                }
            }

            return _instance;
        }
    }

    // Private fields
    private static T _instance;

    // Methods
    private void Awake()
    {
        // The first instance to wake claims the slot. Any other instance destroys its GameObject
        // and skips the AwakeSingleton hook.
        if (_instance == null)
        {
            _instance = this as T;
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
            return;
        }

        _instance.AwakeSingleton();
    }

    public virtual void AwakeSingleton()
    {

    }

}
