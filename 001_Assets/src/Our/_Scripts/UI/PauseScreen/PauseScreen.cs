/*
 * A singleton screen that pauses the game while it is shown. Opening pauses through GameController
 * only when _Paused is false, so repeated opening does not pause twice, and closing always
 * unpauses and resets the flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Our.UI
{
public class PauseScreen : BaseUnityUIScreen
{
	private const string TAG = "PauseScreen: ";
	private static PauseScreen _Instance;
	
	private bool _Paused;
	

	
	public static PauseScreen Get ()
	{
		return _Instance;
	}
	
	#region BaseScreen implementation


	protected override void OnBeginOpening ()
	{
		base.OnBeginOpening();

		if(!_Paused)
		{
			GameController.Get().SetPauseGame(true);
			_Paused = true;
		}
	}


	protected override void OnClosed ()
	{
		base.OnClosed();

		GameController.Get().SetPauseGame(false);
		_Paused = false;
	}
	#endregion


	protected override void Awake ()
	{
		// base.Awake runs before the singleton check, so a duplicate still initialises as a screen
		// but never becomes the instance returned by Get.
		base.Awake();
		
		if(_Instance == null)
		{
			_Instance = this;
		}
		else
		{
			Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
			return;
		}
	}


	private void Start ()
	{}
}

} // namespace Our.UI
