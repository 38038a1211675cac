// Stand-in for SharpRaven's RavenClient (not the real library): sends Sentry store events, over .NET's HttpClient, to the host named by the DSN it is given.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using SharpRaven.Data;
using UnityEngine;

namespace SharpRaven
{
    /// <summary>
    /// The DSN has the form scheme://publicKey:secretKey@host[:port][/path]/projectId; events are
    /// posted to scheme://host[:port][/path]/api/projectId/store/. User and extra data added with
    /// AddUserData and AddExtraData go out with every later event. Sending happens on a worker;
    /// a failed send is written to the console and dropped.
    /// </summary>
    public class RavenClient
    {
        private static readonly HttpClient Http = new HttpClient();

        private readonly Uri _storeUri;
        private readonly string _publicKey;
        private readonly string _secretKey;
        private readonly Dictionary<string, string> _userData = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _extraData = new Dictionary<string, string>();

        public RavenClient(string dsn)
        {
            Uri uri;
            if (string.IsNullOrEmpty(dsn) || !Uri.TryCreate(dsn, UriKind.Absolute, out uri))
            {
                throw new ArgumentException("Invalid DSN: " + dsn, "dsn");
            }
            string[] keys = uri.UserInfo.Split(':');
            string path = uri.AbsolutePath.TrimEnd('/');
            int lastSlash = path.LastIndexOf('/');
            string projectId = path.Substring(lastSlash + 1);
            if (keys[0].Length == 0 || projectId.Length == 0)
            {
                throw new ArgumentException("Invalid DSN: " + dsn, "dsn");
            }
            _publicKey = keys[0];
            _secretKey = keys.Length > 1 ? keys[1] : string.Empty;
            _storeUri = new Uri(uri.GetLeftPart(UriPartial.Authority) + path.Substring(0, lastSlash) + "/api/" + projectId + "/store/");
        }

        public void AddUserData(string key, string value)
        {
            _userData[key] = value;
        }

        public void AddExtraData(string key, string value)
        {
            _extraData[key] = value;
        }

        public string CaptureException(Exception exception)
        {
            JObject frames = new JObject(new JProperty("frames", FramesOf(new StackTrace(exception, true))));
            JObject entry = new JObject(
                new JProperty("type", exception.GetType().FullName),
                new JProperty("value", exception.Message),
                new JProperty("module", exception.Source),
                new JProperty("stacktrace", frames));
            JObject evt = NewEvent(exception.Message, ErrorLevel.error, null, null);
            evt["exception"] = new JArray(entry);
            return Send(evt);
        }

        public string CaptureMessage(string message, ErrorLevel level, Dictionary<string, string> tags)
        {
            return Send(NewEvent(message, level, tags, null));
        }

        /// <summary>
        /// A Unity log entry: the log type names the exception, each line of Unity's stack text is a frame.
        /// </summary>
        public string CaptureUntiyLog(string message, string stackTrace, LogType logType, Dictionary<string, string> tags, Dictionary<string, string> extra)
        {
            ErrorLevel level = logType == LogType.Warning ? ErrorLevel.warning : logType == LogType.Log ? ErrorLevel.info : ErrorLevel.error;
            JArray frames = new JArray();
            string[] lines = (stackTrace ?? string.Empty).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = lines.Length - 1; i >= 0; i--)
            {
                frames.Add(new JObject(new JProperty("function", lines[i].Trim())));
            }
            JObject entry = new JObject(
                new JProperty("type", logType.ToString()),
                new JProperty("value", message),
                new JProperty("stacktrace", new JObject(new JProperty("frames", frames))));
            JObject evt = NewEvent(message, level, tags, extra);
            evt["exception"] = new JArray(entry);
            return Send(evt);
        }

        private static JArray FramesOf(StackTrace trace)
        {
            JArray frames = new JArray();
            StackFrame[] stackFrames = trace.GetFrames() ?? new StackFrame[0];
            // Sentry lists the outermost call first.
            for (int i = stackFrames.Length - 1; i >= 0; i--)
            {
                System.Reflection.MethodBase method = stackFrames[i].GetMethod();
                frames.Add(new JObject(
                    new JProperty("function", method == null ? "?" : method.Name),
                    new JProperty("module", method == null || method.DeclaringType == null ? null : method.DeclaringType.FullName),
                    new JProperty("filename", stackFrames[i].GetFileName()),
                    new JProperty("lineno", stackFrames[i].GetFileLineNumber())));
            }
            return frames;
        }

        private JObject NewEvent(string message, ErrorLevel level, Dictionary<string, string> tags, Dictionary<string, string> extra)
        {
            JObject extraObject = JObject.FromObject(_extraData);
            if (extra != null)
            {
                foreach (KeyValuePair<string, string> pair in extra)
                {
                    extraObject[pair.Key] = pair.Value;
                }
            }
            return new JObject(
                new JProperty("event_id", Guid.NewGuid().ToString("N")),
                new JProperty("timestamp", DateTime.UtcNow.ToString("s")),
                new JProperty("level", level.ToString()),
                new JProperty("logger", "root"),
                new JProperty("platform", "csharp"),
                new JProperty("message", message),
                new JProperty("tags", tags == null ? new JObject() : JObject.FromObject(tags)),
                new JProperty("extra", extraObject),
                new JProperty("user", JObject.FromObject(_userData)));
        }

        private string Send(JObject evt)
        {
            string eventId = (string)evt["event_id"];
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, _storeUri);
            request.Headers.TryAddWithoutValidation("X-Sentry-Auth", string.Format(
                "Sentry sentry_version=7, sentry_client=SharpRaven, sentry_timestamp={0}, sentry_key={1}, sentry_secret={2}",
                DateTimeOffset.UtcNow.ToUnixTimeSeconds(), _publicKey, _secretKey));
            request.Content = new StringContent(evt.ToString(Newtonsoft.Json.Formatting.None), Encoding.UTF8, "application/json");
            System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await Http.SendAsync(request))
                    {
                        response.EnsureSuccessStatusCode();
                    }
                }
                catch (Exception e)
                {
                    // Not through Debug: a Unity log callback may be what reports to this client.
                    Console.Error.WriteLine("[SharpRaven] Sending event " + eventId + " failed: " + e.Message);
                }
            });
            return eventId;
        }
    }
}
