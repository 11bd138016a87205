/*
 * Holds the seven header fields given at construction and writes them, followed by the message
 * text, into one byte array ready to post.
 */
using System;
using System.IO;
using System.Text;

namespace DalviVex
{
// The fixed 18-byte header (little-endian) in front of every message sent to the server.
public class HermodrHeader
{
    /// <summary>
    /// The 18 bytes are 2+2+2+4+2+2+4: sequence at offset 0, payload type at 2, transport at 4, app
    /// ref at 6, message type at 10, flags at 12 and user id at 14.
    /// </summary>
    public const int Size = 18;

    private UInt16 mSequence;
    private UInt16 mPayloadType;
    private UInt16 mTransportType;
    private UInt32 mAppRef;
    private UInt16 mMessageType;
    private UInt16 mFlags;
    private UInt32 mUserID;

    ///////////////////////////////////////////////////////////////////////////

    public HermodrHeader(UInt16 sequence, UInt16 payloadType, UInt16 transportType, UInt32 appRef, UInt16 messageType, UInt16 flags, UInt32 userID)
    {
        mSequence = sequence;
        mPayloadType = payloadType;
        mTransportType = transportType;
        mAppRef = appRef;
        mMessageType = messageType;
        mFlags = flags;
        mUserID = userID;
    }

    ///////////////////////////////////////////////////////////////////////////

    public byte[] AppendMessage(String message)
    {
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write(mSequence);
        writer.Write(mPayloadType);
        writer.Write(mTransportType);
        writer.Write(mAppRef);
        writer.Write(mMessageType);
        writer.Write(mFlags);
        writer.Write(mUserID);
        // Writing a byte array adds no length prefix, unlike BinaryWriter.Write(string), so the
        // message runs from byte 18 to the end of the array.
        writer.Write(Encoding.UTF8.GetBytes(message));
        writer.Flush();
        return stream.ToArray();
    }
}
}
