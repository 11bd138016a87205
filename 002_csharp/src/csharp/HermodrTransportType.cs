/*
 * The transport code, written as the header's third UInt16; QuanolixCloud.GetHeader writes
 * HTTP_LONG_POLL.
 */
using System;

namespace DalviVex
{
public enum HermodrTransportType : UInt16
{
    HTTP_LONG_POLL = 1,
}
}
