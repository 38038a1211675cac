using System.Collections.Generic;

namespace BestHTTP.SignalR.JsonEncoders
{
    /// <summary>
    /// Generic interface for JSon API.
    /// </summary>
    public interface IJsonEncoder
    {
        /// <summary>
        /// Must return text that DecodeMessage on the same encoder can read back.
        /// </summary>
        string Encode(object obj);

        /// <summary>
        /// Top-level JSON must be an object, since the result is a string-keyed dictionary.
        /// </summary>
        IDictionary<string,object> DecodeMessage(string json);
    }
}
