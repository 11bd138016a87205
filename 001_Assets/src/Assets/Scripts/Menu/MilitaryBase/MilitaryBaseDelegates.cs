using UnityEngine;
using UnityEngine.SceneManagement;

namespace Our
{
/// <summary> Delegate implementations for the military base mode. </summary>
public class MilitaryBaseDelegates : MonoBehaviour
{
    private const string TAG = "MilitaryBaseDelegates: ";

    private static MilitaryBaseDelegates _Instance;

    /// <summary> Get the instance of this controller. </summary>
    public static MilitaryBaseDelegates Get()
    {
        return _Instance;
    }

    /// <summary>
    /// The first instance becomes the one Get returns. A later one only logs an error and is never
    /// registered.
    /// </summary>
    private void Awake()
    {
        if (_Instance == null)
        {
            _Instance = this;
        }
        else
        {
            Debug.LogError(TAG + "Instance already exists!");
            return;
        }
    }
}
}
