/*
 * Returns the SoomlaClient component on the assigned object, without making a new instance or
 * initializing it.
 */
using UnityEngine;

namespace Our
{
public class SoomlaController : IAPController
{
	private const string TAG = "SoomlaController: ";

	[SerializeField]
	private GameObject _Client;
	
	public override IAPClientInterface GetClientInterface()
	{
		return _Client.GetComponent<SoomlaClient>();
	}
}

}
