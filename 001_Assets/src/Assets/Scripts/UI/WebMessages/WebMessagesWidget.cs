/*
 * Lists web messages in a tab, filtered by news and social toggles and sorted by date through the
 * message controller. While the tab is visible it listens for controller updates and rebuilds the
 * list. When the tab is hidden it asks the controller to prune and save messages, unsubscribes and
 * destroys the message objects. Message objects are pooled per style: a rebuild deactivates them
 * all, then reuses inactive ones before it instantiates new ones from that style's prefab.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Our.ExtensionMethods;

namespace Our.UI
{

	public class WebMessagesWidget: TabComponent
	{
		private const string TAG = "WebMessagesWidget: ";
		private const bool CheckForComponentsWithIDErrors = true;
		private const bool CheckForErrors = true;
		
		[SerializeField]
		[RequiredComponentID(typeof(Toggle), CheckForComponentsWithIDErrors)]
		protected string _NewsFilterToggleComponentID = "news_filter_toggle";
		[SerializeField]
		[RequiredComponentID(typeof(Toggle), CheckForComponentsWithIDErrors)]
		protected string _SocialFilterToggleComponentID = "social_filter_toggle";

		[RequiredComponentID(typeof(Transform), CheckForComponentsWithIDErrors)]
		[SerializeField]
		protected string _MessagesParentComponentID = "net_messages_parent";
		[RequiredComponentID(typeof(ScrollRect), CheckForComponentsWithIDErrors)]
		[SerializeField]
		protected string _MessagesScrollRectComponentID = "net_messages_scroll_rect";
		[RequiredComponentID(typeof(Transform), CheckForComponentsWithIDErrors)]
		[SerializeField]
		protected string _NoMessagesNoticeParentComponentID = "no_messages_notice_parent";

        /// <summary>
        /// Maps a message's Style string to the prefab used for it, together with the pool of
        /// instances made for that style.
        /// </summary>
        [SerializeField]
        private List<MessageStyle>      _MessageStyles          = new List<MessageStyle>();

   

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

		private Toggle _NewsFilterToggle;
		private Toggle _SocialFilterToggle;

		private Transform _MessagesParent = null;
		private ScrollRect _MessagesScrollRect = null;

		private Transform _NoMessagesNoticeParent = null;

		private void UpdateComponentsWithID()
		{
			_NewsFilterToggle					= NewComponentsWithID.GetRegisteredComponent<Toggle>(_NewsFilterToggleComponentID);
			_SocialFilterToggle					= NewComponentsWithID.GetRegisteredComponent<Toggle>(_SocialFilterToggleComponentID);

			_MessagesParent						= NewComponentsWithID.GetRegisteredComponent<Transform>(_MessagesParentComponentID);
			_MessagesScrollRect					= NewComponentsWithID.GetRegisteredComponent<ScrollRect>(_MessagesScrollRectComponentID);

			_NoMessagesNoticeParent				= NewComponentsWithID.GetRegisteredComponent<Transform>(_NoMessagesNoticeParentComponentID);
		}

        protected void Awake()
        {
			UpdateComponentsWithID();
                                                  
            _NewsFilterToggle.onValueChanged.AddListener(OnToggleChanged);
            _SocialFilterToggle.onValueChanged.AddListener(OnToggleChanged);
        }

        [System.Serializable]
        private class MessageStyle
        {
            [SerializeField]
            public WebMessageIndicatorBase _Prefab;
            [SerializeField]
            public string _Style = string.Empty;

            /// <summary>
            /// Not serialized, so each pool starts empty and holds only instances created at run
            /// time.
            /// </summary>
            [System.NonSerialized]
            public List<WebMessageIndicatorBase> _Instances = new List<WebMessageIndicatorBase>();
        }

        /// <summary>
        /// Collects every message shown while the tab is open, without duplicates, so all of them
        /// can be marked as viewed when the tab closes.
        /// </summary>
        private List<IWebMessage> _DisplayedMessages = new List<IWebMessage>();

        protected override void OnBecameVisible()
        {
            base.OnBecameVisible();
                        
            StandardWebMessagesController.Get()._OnWebMessagesUpdate += OnWebMessagesUpdate;

            // Passing true resets the scroll to the top when the tab opens. Updates that arrive
            // while it is visible pass false and keep the reader's position.
            RebuildMessagesList(true);
        }

        protected override void OnBecameInvisible()
        {
            base.OnBecameInvisible();

            StandardWebMessagesController.Get().RemoveOldMessages();
            StandardWebMessagesController.Get().SaveMPResultMessages();
            // Pairs with the subscription in OnBecameVisible, so updates are not handled while the
            // tab is hidden.
            StandardWebMessagesController.Get()._OnWebMessagesUpdate -= OnWebMessagesUpdate;

            ClearMessagesList();

            // NOTE: Mark that all displayed messages were readed
            _DisplayedMessages.ForEach(m => m.MarkAsViewed());
            _DisplayedMessages.Clear();
        }

        protected void RebuildMessagesList(bool resetPosition)
        {
            // Does nothing while the tab is closed.
            if(Opened)
            {
                if(resetPosition)
                {
                    // A vertical normalized position of 1 is the top of the content. StopMovement
                    // cancels leftover inertia so that the jump holds.
                    _MessagesScrollRect.verticalNormalizedPosition = 1;
                    _MessagesScrollRect.StopMovement();
                }

                // Deactivating every pooled instance first frees them all for reuse by
                // InstantiateMessage below.
                _MessageStyles.ForEach((style) => { style._Instances.ForEach(msg => msg.gameObject.SetActive(false)); });

                // One bit per message type, shifted by the enum value. With only the news toggle
                // on, only the News bit is set, so social messages fail the test below.
                int filterFlags = 0;
                filterFlags |= (_NewsFilterToggle.isOn ? (1 << (int)WebMessageType.News) : 0);
                filterFlags |= (_SocialFilterToggle.isOn ? (1 << (int)WebMessageType.Social) : 0);

                // Shown by default and hidden as soon as one message passes the filter. It
                // therefore stays visible when the list is empty or the filter excludes every
                // message.
                _NoMessagesNoticeParent.gameObject.SetActive(true);

                var list = StandardWebMessagesController.Get().AllMessages;
                list = StandardWebMessagesController.Get().SortMessagesByDate(list);

                // The sorted order becomes the display order, because each added instance is moved
                // to the last sibling.
                for (int i = 0; i < list.Count; i++)
                {
                    var m = list[i];                    
                    if ((filterFlags & (1 << (int)m.MessageType)) != 0)
                    {
                        _NoMessagesNoticeParent.gameObject.SetActive(false);
                        AddMessage(m);
                    }
                }
            }
        }
        
        protected void ClearMessagesList()
        {
            _MessageStyles.ForEach((style) => 
            {
                // Destroys the pooled objects instead of hiding them, so the next opening
                // instantiates fresh ones.
                style._Instances.ForEach(msg => Destroy(msg.gameObject));
                style._Instances.Clear();                
            });
        }

        private void OnToggleChanged(bool value)
        {
            RebuildMessagesList(true);
        }

        private void OnWebMessagesUpdate()
        {
            RebuildMessagesList(false);
        }

        private void AddMessage(IWebMessage message)
        {
            // A message whose style has no entry logs an error and is skipped. It is then not
            // recorded as displayed and is not marked as viewed.
            MessageStyle style = FindMessageStyle(message.Style);
            if(style == null)
            {
                return;
            }
            InstantiateMessage(message, style);

            this._DisplayedMessages.AddWithoutDuplicate(message);
        }

        private MessageStyle FindMessageStyle(string styleName)
        {            
            MessageStyle result = _MessageStyles.Find(s => s._Style == styleName);
            if(result == null)
            {
                Debug.LogError(TAG + "Style {0} wasn't found!".Format_(styleName), this);
            }

            return result;
        }

        private void InstantiateMessage(IWebMessage message, MessageStyle style)
        {
            // Reuses the first inactive instance of this style. After the rebuild's deactivation
            // pass, that is any instance not yet used in this pass.
            var instance = style._Instances.Find(msg => !msg.gameObject.activeSelf);
            if(instance == null)
            {
                var messageObject = OurPrefabUtils.Instatiate(style._Prefab.gameObject) as GameObject;
                
                instance = messageObject.GetComponent<WebMessageIndicatorBase>();
                style._Instances.Add(instance);          
            }
            
            // Passing false keeps the prefab's local layout, and SetAsLastSibling places the
            // instance after the messages already added in this pass.
            instance.transform.SetParent(_MessagesParent, false);
            instance.transform.SetAsLastSibling();
            instance.gameObject.SetActive(true);
            instance.SetData(message);
        }
    }
}
