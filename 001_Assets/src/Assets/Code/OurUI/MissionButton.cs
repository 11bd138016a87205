/*
 * Wraps the Button on the same GameObject so that each click invokes the OnButtonSelected delegate
 * with this instance, letting one listener tell several mission buttons apart. Listeners can then
 * read MissionScene, a scene name set in the Inspector.
 */
namespace Our.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Button representing a mission scene; reports its selection to listeners.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class MissionButton : MonoBehaviour
    {
        public MissionButton()
        {
        }

        #region Private info
        private const string TAG = "MissionButton: ";

        [SerializeField] private string _MissionScene = string.Empty;

        public delegate void OnButtonSelectedDelegate(MissionButton missionButton);
        /// <summary>
        /// A public delegate field rather than an event, so any code may assign or clear it; it
        /// stays null until a listener is added.
        /// </summary>
        public OnButtonSelectedDelegate OnButtonSelected;
        #endregion

        #region Properties
        /// <summary>Scene to be loaded when this button is pressed.</summary>
        public string MissionScene
        {
            get { return _MissionScene; }
        }

        public Button Button {
            get;
            private set;
        }
        #endregion

        protected void Awake()
        {
            Button = this.GetComponent<Button>();
            if (this.Button == null)
            {
                Debug.LogError(TAG + "No button present!");
                // Returning here leaves the click unhooked, so this button never reports a
                // selection.
                return;
            }

            this.Button.onClick.AddListener(this.OnButtonClick);
        }

        private void OnButtonClick()
        {
            // Invoking a null delegate throws, so clicks with no listener are ignored.
            if (OnButtonSelected != null)
                OnButtonSelected(this);
        }
    }
} // namespace Our.UI
