/*
 * SignalR message kinds, plus interfaces for hub messages carrying a 64-bit invocation id and for
 * server messages that parse raw data.
 */
using System;


namespace BestHTTP.SignalR
{
    public enum MessageTypes
    {
        KeepAlive,
        Data,
        Multiple,

        Result,
        Failure,
        MethodCall,
        Progress
    }
}

namespace BestHTTP.SignalR.Messages
{
    public interface IHubMessage
    {
        UInt64 InvocationId { get; }
    }

    public interface IServerMessage
    {
        MessageTypes Type { get; }

        void Parse(object data);
    }
}
