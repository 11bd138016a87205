/*
 * The payload-type code, written as the header's second UInt16; QuanolixCloud uses STANDARD.
 */
using System;

namespace DalviVex
{
public enum HermodrPayloadType : UInt16
{
    STANDARD = 1,
}
}
