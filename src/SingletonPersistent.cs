/*
 * Same single static instance as Singleton, except the GameObject survives scene loads through
 * DontDestroyOnLoad.
 */
using UnityEngine;

public class SingletonPersistent<T> : MonoBehaviour where T : SingletonPersistent<T>
{
    // Public fields

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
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
        // Runs before the check, so it is also applied to an instance that is destroyed right
        // after.
        DontDestroyOnLoad(gameObject);

        // This branch doesn't compare against this, so any Awake that finds _instance already set
        // destroys its own GameObject.
        if (_instance == null)
        {
            _instance = this as T;
        }
        else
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
