/*
 * Chooses a client prefab by platform: Android uses the Google Play client, iPhone the App Store
 * client and any other platform the dummy. It makes a new instance under this object on each call,
 * initializes it and returns its IAPClientInterface. A missing prefab logs and yields null.
 */
using UnityEngine;

namespace Our
{
public class OpenIABController : IAPController
{
	private const string TAG = "OpenIABController: ";

	[SerializeField]
	private GameObject _GooglePlayClient;

	[SerializeField]
	private GameObject _AppStoreClient;

	[SerializeField]
	private GameObject _DummyClient;

	public override IAPClientInterface GetClientInterface()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			return GetClientInterface(_GooglePlayClient);
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return GetClientInterface(_AppStoreClient);
		}
		else
		{
			return GetClientInterface(_DummyClient);
		}
	}

	private IAPClientInterface GetClientInterface(GameObject client)
	{	
		if(IsClientAvailable(client))
		{
			GameObject clientInstance = GameObject.Instantiate(client) as GameObject;
			clientInstance.transform.parent = this.gameObject.transform;
			
			
			IAPClientInterface iapClientInterface = clientInstance.GetComponent<IAPClientInterface>();
			// The result is ignored here; IAPManager.Init calls Initialize again on the returned
			// client and uses that result.
			iapClientInterface.Initialize ();
			return iapClientInterface;
		}

		return null;
	}

	private bool IsClientAvailable(GameObject client)
	{
		if(client == null)
		{
			Debug.LogError(TAG + "Client prefab is missing, please update game object: " + gameObject.name);
			return false;
		}
		
		return true;
	}
}

}
