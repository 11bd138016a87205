/*
 * Drives one pager dot by setting a bool parameter on an Animator to show whether its page is
 * current. Awake hashes the configured parameter name once, and SetIndicatorActive sets that
 * hashed bool, only in play mode.
 */
using UnityEngine;


namespace Our.UI
{

[RequireComponent(typeof(RectTransform))]
public class PageIndicator : MonoBehaviour
{
	#region Animator configuration.
	
	[System.Serializable]
	private class AnimatorConfiguration
	{
		[SerializeField] public Animator _Animator;

		/// <summary>
		/// Filled in Awake from _IsActiveBoolName and not saved with the object.
		/// </summary>
		[System.NonSerialized] public int _IsActiveBoolNameHash;
		[SerializeField]
		[Tooltip("Set to true if page indicator indicates currently active page, false otherwise.")]
		public string _IsActiveBoolName = "is_active";
	}

	#endregion


	private const string TAG = "PageIndicator: ";
	
	[SerializeField] private AnimatorConfiguration _AnimatorConfiguration = new AnimatorConfiguration();
	
	public void SetIndicatorActive (bool active)
	{
		// Outside play mode the call does nothing, so editor-time pager updates leave indicators
		// unchanged.
		if(!Application.isPlaying)
		{
			return;
		}

		_AnimatorConfiguration._Animator.SetBool(_AnimatorConfiguration._IsActiveBoolNameHash, active);
	}

	
	protected void Awake ()
	{
		_AnimatorConfiguration._IsActiveBoolNameHash = Animator.StringToHash(_AnimatorConfiguration._IsActiveBoolName);
	}
}

} // namespace Our.UI
