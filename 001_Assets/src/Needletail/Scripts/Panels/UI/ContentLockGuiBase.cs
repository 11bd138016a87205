/*
 * Shows or hides a lock overlay from the data handler a subclass supplies, and passes
 * unlock-button clicks to that handler. Start looks up the lock root, the level label and the
 * button by their component IDs and hooks up the click. Update then sets the overlay's visibility,
 * the level text and whether the button can be pressed, every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Lock overlay over content (a skill tree) that opens at a building level: shows the level needed
	/// and unlocks the content once the building has reached it.
	/// </summary>
	public abstract class ContentLockGuiBase : ScreenComponentBase
	{
		private const string TAG = "ContentLockGuiBase: ";

		[SerializeField][RequiredComponentID(typeof(Transform), true)]
		protected string _LockRootComponentID = "content_lock_root";

		[SerializeField][RequiredComponentID(typeof(Text), true)]
		protected string _UnlockLevelLabelComponentID = "content_unlock_level_label";

		[SerializeField][RequiredComponentID(typeof(Button), true)]
		protected string _UnlockButtonComponentID = "content_unlock_button";

		private GameObject _LockRoot;
		private Text _UnlockLevelLabel;
		private Button _UnlockButton;

		protected abstract ContentLockDataHandler ContentLockDataHandler { get; }

		protected override void Start()
		{
			base.Start();

			_LockRoot = NewComponentsWithID.GetRegisteredComponent<Transform>(_LockRootComponentID).gameObject;
			_UnlockLevelLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_UnlockLevelLabelComponentID);
			_UnlockButton = NewComponentsWithID.GetRegisteredComponent<Button>(_UnlockButtonComponentID);
			_UnlockButton.onClick.AddListener(OnUnlockButtonClicked);
		}

		protected void Update()
		{
			// While the subclass returns no handler, nothing is updated and the overlay keeps
			// whatever state it last had.
			if (ContentLockDataHandler != null && _LockRoot != null)
			{
				// The overlay is active exactly while the content is still locked, so it hides
				// itself the frame after IsUnlocked turns true.
				_LockRoot.SetActive(!ContentLockDataHandler.IsUnlocked);
				_UnlockLevelLabel.text = ContentLockDataHandler.UnlockLevel.ToString();
				// Interactability is re-read every frame, so the button follows CanBeUnlocked
				// without any event from the handler.
				_UnlockButton.interactable = ContentLockDataHandler.CanBeUnlocked();
			}
		}

		private void OnUnlockButtonClicked()
		{
			ContentLockDataHandler.Unlock();
		}
	}
}
