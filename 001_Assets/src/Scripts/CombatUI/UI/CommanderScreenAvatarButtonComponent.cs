/*
 * Callers fill each button with SetAvatarData and allow or block its clicks with
 * SetAvatarAvailable. Child components are looked up by their IDs through
 * NewRequiredComponentsWithID on every call. A click passes this button to _OnAvatarSelected and
 * then refreshes the selected marker. The marker is shown only while the player's current profile
 * picture hash equals this button's AvatarHash.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    /// <summary>
    /// One avatar of the commander screen's avatar list: icon, frame, locked state and the selected marker.
    /// </summary>
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class CommanderScreenAvatarButtonComponent : MonoBehaviour
    {
        private const string TAG = "CommanderScreenAvatarButtonComponent: ";

        public delegate void OnAvatarSelectedDelegate(CommanderScreenAvatarButtonComponent avatar);

        [SerializeField]
        [RequiredComponentID(typeof(Button))]
        private string _ButtonID = "avatar_button";

        [SerializeField]
        [RequiredComponentID(typeof(Image))]
        private string _IconID = "avatar_icon";

        [SerializeField]
        [RequiredComponentID(typeof(Image))]
        private string _FrameID = "avatar_frame";

        [SerializeField]
        [RequiredComponentID(typeof(RectTransform))]
        private string _SelectedMarkerID = "selected_marker";

        public OnAvatarSelectedDelegate _OnAvatarSelected;

        public string AvatarHash { get; private set; }

        public void SetAvatarData(Sprite icon, Sprite frame, string hash)
        {
            NewRequiredComponentsWithID.GetRegisteredComponent<Image>(this, _IconID).sprite = icon;
            NewRequiredComponentsWithID.GetRegisteredComponent<Image>(this, _FrameID).sprite = frame;
            AvatarHash = hash;
            // Refreshes the marker at once, so a reused button does not keep the marker state of
            // its previous avatar.
            OnAvatarItemUpdate();
        }

        public void SetAvatarAvailable(bool available)
        {
            NewRequiredComponentsWithID.GetRegisteredComponent<Button>(this, _ButtonID).interactable = available;
        }

        public void OnAvatarItemUpdate()
        {
            string currentHash = GameData.Get().PlayerDataHandler.CommanderProfilePictureHandler.GetCurrentProfilePicture().Hash;
            // Uses string equality; before SetAvatarData, the null AvatarHash matches only a null
            // current hash.
            NewRequiredComponentsWithID.GetRegisteredComponent<RectTransform>(this, _SelectedMarkerID).gameObject.SetActive(currentHash == AvatarHash);
        }

        protected void Awake()
        {
            this.BindButton(_ButtonID, OnButtonClicked);
        }

        private void OnButtonClicked()
        {
            if (_OnAvatarSelected != null)
            {
                _OnAvatarSelected(this);
            }
            // Runs after the delegate, so a handler that changes the current picture is already
            // reflected here. Other buttons update only when their own OnAvatarItemUpdate is
            // called.
            OnAvatarItemUpdate();
        }
    }
}
