/*
 * Two singleton components that turn a pointer click on their object into a call of a public
 * delegate. One serves the general ground and the other the defense editor. The first instance to
 * wake is returned by Get; later ones log an error and are not registered. Listeners assign their
 * handler to _OnGroundColliderClicked, and every click calls it directly.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our
{
	public class		GroundUICollider : MonoBehaviour, IPointerClickHandler
	{
		private const string					TAG = "GroundUICollider: ";

		private static GroundUICollider	_Instance;

		public				delegate			void	GroundColliderClickedDelegate();

		public GroundColliderClickedDelegate	_OnGroundColliderClicked;


		public static GroundUICollider	Get()
		{
			return _Instance;
		}


		private void		Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				// The duplicate stays active and still receives clicks; it just cannot be reached
				// through Get.
				Debug.LogError(TAG + "Instance already exists on GameObject: " + this.gameObject.name);
				return;
			}
		}

		public		void	OnPointerClick(PointerEventData data)
		{
			// Calls whatever the owner assigned to the field.
			_OnGroundColliderClicked();
		}
	}


	public class		GroundUIColliderDefenseEditor : MonoBehaviour, IPointerClickHandler
	{
		private const string					TAG = "GroundUIColliderDefenseEditor: ";

		private static GroundUIColliderDefenseEditor	_Instance;

		public				delegate			void	GroundColliderClickedDelegate();

		public GroundColliderClickedDelegate	_OnGroundColliderClicked;


		public static GroundUIColliderDefenseEditor	Get()
		{
			return _Instance;
		}


		private void		Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				// Same single-instance rule as GroundUICollider.
				Debug.LogError(TAG + "Instance already exists on GameObject: " + this.gameObject.name);
				return;
			}
		}

		public		void	OnPointerClick(PointerEventData data)
		{
			_OnGroundColliderClicked();
		}
	}
}
