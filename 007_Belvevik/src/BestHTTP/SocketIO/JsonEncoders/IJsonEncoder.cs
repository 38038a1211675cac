using System.Collections.Generic;

namespace BestHTTP.SocketIO.JsonEncoders
{
    /// <summary>
    /// Generic interface for JSon API.
    /// </summary>
    public interface IJsonEncoder
    {
        /// <summary>
        /// Returns a list because Socket.IO payloads are JSON arrays of event name and arguments.
        /// </summary>
        List<object> Decode(string json);
        string Encode(List<object> obj);
    }
}
