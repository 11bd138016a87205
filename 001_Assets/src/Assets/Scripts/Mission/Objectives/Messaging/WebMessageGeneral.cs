/*
 * Adapts a general message from the WebMessages service to IWebMessage by forwarding its new flag,
 * text and time, always reporting the News type and "general_message" style; marking it viewed
 * clears the wrapped message's new flag.
 */
using UnityEngine;
using System;

namespace Our
{
public class WebMessageGeneral : IWebMessage
{
    public WebMessageGeneral(WebMessages.Message data)
    {
        Data = data;
    }

    string IWebMessage.Style
    {
        get { return "general_message"; }
    }

    bool IWebMessage.IsNew
    {
        get { return Data.IsNew; }
    }
    string IWebMessage.MainText
    {
        get { return Data._Message; }
    }
    WebMessageType IWebMessage.MessageType
    {
        get { return WebMessageType.News; }
    }
    DateTime IWebMessage.Time
    {
        get { return Data._Time; }
    }

    void IWebMessage.MarkAsViewed()
    {
        Data.SetIsNew(false);
    }

    public WebMessages.Message Data { get; private set; }

    private const string TAG = "WebMessageGeneral: ";
}
}
