using System;

namespace DalviVex
{
public static class QuanolixCloudID
{
    // The game's application reference on the cloud server.
    public const UInt32 AppRef = 0x0001;
}
}
