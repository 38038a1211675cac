/*
 * Byte flags that combine, so Connections | Cookies is 0x05; All sets every bit.
 */
using System;

namespace BestHTTP.Statistics
{
    [Flags]
    public enum StatisticsQueryFlags : byte
    {
        Connections = 0x01,
        Cache       = 0x02,
        Cookies     = 0x04,
        All         = 0xFF,
    };
}
