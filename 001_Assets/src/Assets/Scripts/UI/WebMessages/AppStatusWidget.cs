/*
 * Shows the client version and the player ID in a text field, formatted through a localised
 * template. The first rebuild happens in Start, because OnEnable runs before Start on first
 * activation while _Prepared is still false. Each later enable rebuilds the text again.
 */
using UnityEngine;
using UnityEngine.UI;
using Our.ExtensionMethods;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class AppStatusWidget : MonoBehaviour
    {
        private const string TAG = "AppStatusWidget: ";

        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        private string _AppStatTextComponentID = "app_stat_text";
		
        [SerializeField]
        private LocalisedString _StatusString = new LocalisedString("APPLICATION_STATUS");

        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                if(_NewComponentsWithID == null)
                {
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }

                return _NewComponentsWithID;
            }
        }
        private NewRequiredComponentsWithID _NewComponentsWithID;

        private Text _AppStatText;
        private void UpdateComponentsWithID()
        {
            _AppStatText = NewComponentsWithID.GetRegisteredComponent<Text>(_AppStatTextComponentID);
        }

        protected void Awake()
        {
            UpdateComponentsWithID();
        }

        private bool _Prepared = false;
        protected void Start()
        {
            _Prepared = true;
            if(enabled)
            {
                RebuildGUI();
            }
        }
        
        protected void OnEnable()
        {
            if(_Prepared)
            {
                RebuildGUI();
            }
        }

        protected void RebuildGUI()
        {
            string appVer, playerId;
            string clientVer = Cloud.ClientVersion.ToString();
            _AppStatText.text = clientVer;

            appVer = clientVer;
            // Used when no user is authenticated. In that case the template receives the version
            // and "offline", and otherwise the version and the user's ID.
            playerId = "offline";
            if(Cloud.Get().IsAuthenticated())
		    {
			    playerId = Cloud.Get().AuthenticatedUser.UserID;
		    }

            // The template's placeholders receive the version first and the player ID second.
            _AppStatText.text = _StatusString.Format(appVer, playerId);
        }
    }
}       
