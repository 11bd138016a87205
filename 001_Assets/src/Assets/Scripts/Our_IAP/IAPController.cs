/*
 * Base for components that choose the store client IAPManager uses; the first one is kept across
 * scenes and later ones are destroyed, sharing one static _Instance across subclasses.
 */
using UnityEngine;

namespace Our
{
public abstract class IAPController : MonoBehaviour
{
	private const string TAG = "IAPController: ";

	private static IAPController _Instance;

	public abstract IAPClientInterface GetClientInterface();

	#region MonoBehaviour methods

	void Awake()
	{
		if(_Instance == null)
		{
			_Instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Debug.LogError(TAG + "Instance already exists! Destroying gameobject: " + gameObject.name);
			Destroy(gameObject);
			return;
		}
	}
	
	#endregion MonoBehaviour methods
}

}
