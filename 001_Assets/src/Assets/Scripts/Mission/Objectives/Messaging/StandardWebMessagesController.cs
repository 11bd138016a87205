/*
 * Keeps one shared list of messages for the player, mixing general messages from the WebMessages
 * service, wrapped in WebMessageGeneral, with multiplayer defense results. Every add path skips
 * duplicates and raises _OnWebMessagesUpdate only when something new was added. With offline
 * saves, results are loaded from a JSON file under the persistent data path; online, the list
 * fills when WebMessages reports its general messages are initialized. The list can be trimmed to
 * the newest ten entries and its defense results written back to that file.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Our
{
///<summary> Standard implementation for displaying messages. </summary>
public class StandardWebMessagesController : MonoBehaviour
{
    public System.Action _OnWebMessagesUpdate;
    public System.Action _OnMessageNewStatusChanged;
    /// <summary>
    /// Created in Awake, so it is null before that runs, and an instance that fails the singleton
    /// check never creates it.
    /// </summary>
    public List<IWebMessage> AllMessages { get; private set; }

    private const string TAG = "StandardWebMessagesController: ";
    private const int _MaxMessagesInList = 10;

    private static StandardWebMessagesController _Instance;

    public static StandardWebMessagesController Get()
    {
        return _Instance;
    }

    public void AddMessage(IWebMessage webMessage)
    {
        bool newMessageData = AddMessageToMessageList(webMessage);
        if(newMessageData && _OnWebMessagesUpdate != null)
            _OnWebMessagesUpdate();
    }

    public void AddMessage(Our.WebMessageMPResult webMessage)
    {
        // A defense result counts as a duplicate when another result has the same
        // _ServerDefenseInfoId, even if it is a different object.
        if(MessageExists(webMessage)) return;
        AddMessage(webMessage as IWebMessage);
    }

    private bool MessageExists(WebMessageMPResult webMessage)
    {
        foreach (IWebMessage mess in AllMessages)
        {
            Our.WebMessageMPResult m = mess as Our.WebMessageMPResult;
            if(m != null)
            {
                if(m._ServerDefenseInfoId == webMessage._ServerDefenseInfoId) return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Old add messages.
    /// </summary>
    /// <param name="webMessage">Web message.</param>
    public void AddMessage(WebMessages.Message webMessage)
    {
        bool newMessageData = AddMessageToMessageList(webMessage);
        if(newMessageData && _OnWebMessagesUpdate != null)
            _OnWebMessagesUpdate();
    }

    public List<IWebMessage> SortMessagesByDate(List<IWebMessage> messages)
    {
        messages.Sort(
            (msg1, msg2) =>
            {
                // The comparison is negated so the list is ordered newest first; it is sorted in
                // place and the same instance is returned.
                return -DateTime.Compare(msg1.Time, msg2.Time);
            }
        );
        
        return messages;
    }

    public void RemoveOldMessages()
    {
        RemoveOldMessages(_MaxMessagesInList);
    }

    protected void RemoveOldMessages(int countToKeep)
    {
        // Sorting newest first lets the oldest entries be cut from the end: with 13 messages and
        // 10 to keep, the last 3 are removed.
        if (AllMessages.Count <= countToKeep)
        {
            return;
        }

        SortMessagesByDate(AllMessages);

        int countOfElementsToRemove = AllMessages.Count - countToKeep;
        AllMessages.RemoveRange(AllMessages.Count - countOfElementsToRemove, countOfElementsToRemove);
    }

    public bool SaveMPResultMessages()
    {
        List<WebMessageMPResult> messagesList = new List<WebMessageMPResult>();
        foreach (IWebMessage mess in AllMessages)
        {
            Our.WebMessageMPResult m = mess as Our.WebMessageMPResult;
            if(m != null)
            {
                messagesList.Add(m);
            }
        }
        // With no defense results to store nothing is written and the call reports success;
        // otherwise the result is whatever WriteFile returns.
        if(messagesList.Count > 0)
        {
            string json = JsonConvert.SerializeObject(messagesList, Newtonsoft.Json.Formatting.Indented);
            return FileUtils.Get().WriteFile(StandardWebMessagesController.MPResultMessagesFileName(), json, false);
        }
        return true;
    }

    public void LoadMPResultMessages()
    {
        string filePath = StandardWebMessagesController.MPResultMessagesFileName();
        if(FileUtils.Get().FileExists(filePath))
        {
            List<WebMessageMPResult> messagesList;
            using (System.IO.StreamReader reader = new System.IO.StreamReader(filePath))
            {
                string fileContents = reader.ReadToEnd();   
                messagesList = JsonConvert.DeserializeObject<List<WebMessageMPResult>>(fileContents);
            }
            if(messagesList != null && messagesList.Count > 0)
            {
                foreach(WebMessageMPResult message in messagesList)
                {
                    // Goes through the defense-result overload, so entries already listed under
                    // the same ID are skipped.
                    AddMessage(message);
                }
            }
        }
    }

    public static string MPResultMessagesFileName()
    {
        string path = System.IO.Path.Combine(Application.persistentDataPath, "MPMessages/MPResultMessages.json");
        Debug.Log(TAG + path);
        return path;
    }

    protected void Awake()
    {
        if (_Instance == null)
        {
            _Instance = this;
        }
        else
        {
            Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
            return;
        }

        AllMessages = new List<IWebMessage>();
    }

    protected void Start()
    {
        // Offline saves use only the local file; the WebMessages subscriptions are made only
        // online, though OnDestroy removes them in either case.
        if (GameSaveController.Get().UseOfflineSave)
        {
            LoadMPResultMessages();
        }
        else
        {
            WebMessages.Get().SetOnInitGeneralDelegate(OnWebMessagesInitialized);
            WebMessages.Get()._OnMessageNewStatusChanged += OnMessageNewStatusChanged;

        }
    }

    protected void OnDestroy()
    {
        WebMessages.Get().RemoveOnInitGeneralDelegate(OnWebMessagesInitialized);
        WebMessages.Get()._OnMessageNewStatusChanged -= OnMessageNewStatusChanged;
    }

    private void UpdateWebMessagesList()
    {
        bool addedNewMessageData = false;
        List<WebMessages.Message> allGeneralMessages = WebMessages.Get().GetAllGeneralMessages();

        // Adds every general message not yet wrapped and notifies listeners once after the loop,
        // not per message.
        for (int i = 0; i < allGeneralMessages.Count; i++)
        {
            if (AddMessageToMessageList(allGeneralMessages[i]))
            {
                addedNewMessageData = true;
            }
        }

        if(addedNewMessageData && _OnWebMessagesUpdate != null)
            _OnWebMessagesUpdate();
    }

    private void OnWebMessagesInitialized(WebMessages.Message[] messages)
    {
        UpdateWebMessagesList();
    }

    void OnMessageNewStatusChanged()
    {
        // Forwards the service's new-status event to this controller's own listeners.
        if(_OnMessageNewStatusChanged != null) _OnMessageNewStatusChanged();
    }

    private bool AddMessageToMessageList(WebMessages.Message messageData)
    {
        bool addedToList = false;

        // The predicate matches an existing WebMessageGeneral whose Data equals the incoming
        // message, so the same service message is not wrapped twice.
        bool exists = AllMessages.Contains(
            (IWebMessage message) =>
            {
                WebMessageGeneral generalMessage = (message as WebMessageGeneral);
                if (generalMessage != null && generalMessage.Data == messageData)
                {
                    return true;
                }

                return false;
            }
        );

        if (!exists)
        {
            AllMessages.Add(new WebMessageGeneral(messageData));
            addedToList = true;
        }

        return addedToList;
    }

    private bool AddMessageToMessageList(IWebMessage webMessage)
    {
        bool added = false;
        // Other message types are deduplicated by List Contains, which uses the type's default
        // equality.
        if (!AllMessages.Contains(webMessage))
        {
            AllMessages.Add(webMessage);
            added = true;
        }

        return added;
    }
}
}
