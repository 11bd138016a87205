/*
 * Fills one inbox row from an IWebMessage: SetData keeps the message and writes its text, short
 * date and new state into components found by ID.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    /// <summary>
    /// One message of the web messages inbox: text, date and the "new" marker.
    /// </summary>
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class WebMessageIndicatorBase : MonoBehaviour
    {
        private const string TAG = "WebMessageIndicatorBase: ";

        [SerializeField]
        [RequiredComponentID(typeof(Text))]
        protected string _MainTextComponentID = "main_text";

        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        protected string _DateTextComponentID = "date_text";

        [SerializeField]
        [RequiredComponentID(typeof(RectTransform), true)]
        protected string _NewMarkerComponentID = "new_marker";

        public IWebMessage Message { get; private set; }

        public virtual void SetData(IWebMessage message)
        {
            // Stored first so subclasses overriding SetData can read it.
            Message = message;

            NewRequiredComponentsWithID.GetRegisteredComponent<Text>(this, _MainTextComponentID).text = message.MainText;

            // The date text and the new marker are null-checked, so either one may be absent and
            // is then skipped; the date uses the current culture's short date format.
            Text dateText = NewRequiredComponentsWithID.GetRegisteredComponent<Text>(this, _DateTextComponentID);
            if (dateText != null) dateText.text = message.Time.ToShortDateString();

            RectTransform newMarker = NewRequiredComponentsWithID.GetRegisteredComponent<RectTransform>(this, _NewMarkerComponentID);
            if (newMarker != null) newMarker.gameObject.SetActive(message.IsNew);
        }
    }
}
