/*
 * A news or social message with style, text, timestamp and new flag; MarkAsViewed records that it
 * was seen.
 */
using UnityEngine;
using System;

namespace Our{
	public enum WebMessageType
	{
		News,
		Social
	}

	public interface IWebMessage
	{
		string Style { get; }
		bool IsNew { get; }
		string MainText { get; }
		WebMessageType MessageType { get; }
		DateTime Time { get; }
		void MarkAsViewed ();
	}
}
