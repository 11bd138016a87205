/*
 * Serializable record of a multiplayer defense result, shown as a News message with empty main
 * text and saved to and loaded from JSON by StandardWebMessagesController.
 */
using UnityEngine;
using System;

namespace Our
{
[Serializable]
public class WebMessageMPResult : IWebMessage
{
	/// <summary>
	/// Parameterless constructor used when the saved JSON list is deserialized; the public fields
	/// are then filled from the file.
	/// </summary>
	public WebMessageMPResult()
	{
	}

	public WebMessageMPResult(string enemyName, bool successfulDefense, SoftCurrency lostResources, int id, long time)
	{
		_EnemyName = enemyName;
		_SuccessfullDefense = successfulDefense;
		_LostResources = lostResources;
        _ServerDefenseInfoId = id;
        _Time = TimeUtils.FromUnixTimestamp(time);
	}

	string IWebMessage.Style
	{
		get { return "mp_result"; }
	}

	bool IWebMessage.IsNew
	{
		get { return _IsNew; }
	}
	string IWebMessage.MainText
	{
		get { return string.Empty; }
	}
    DateTime IWebMessage.Time
    {
        get { return _Time; }
    }
    WebMessageType IWebMessage.MessageType
    {
        get { return WebMessageType.News; }
    }

	void IWebMessage.MarkAsViewed()
	{
        // Only the first call on a new message clears the flag and raises the controller's
        // new-status callback.
        if(_IsNew)
        {
		    _IsNew = false;
            if (StandardWebMessagesController.Get()._OnMessageNewStatusChanged != null) StandardWebMessagesController.Get()._OnMessageNewStatusChanged();
        }
	}

	public string _EnemyName; 
	public bool _SuccessfullDefense;
	public SoftCurrency _LostResources;

    public int _ServerDefenseInfoId;

	public bool _IsNew = true;
	public System.DateTime _Time;
}
}
