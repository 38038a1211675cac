/*
 * Retry and timeout settings for requests, each with a fixed default that JSON may override.
 * FromJson begins from those defaults and replaces only the fields whose keys are present. A
 * missing key keeps its default, and an empty object yields the defaults unchanged.
 */
namespace Belvevik.Kotr.Model
{
    public class RequestMakerSettings
    {
        public RequestMakerSettings()
        {
            MaxRetries = 3;
            RequestTimeoutFast = 15f;
            RequestTimeoutMed = 20f;
            RequestTimeoutLong = 30f;
            RetryWaitTimeFast = 5f;
            RetryWaitTimeMed = 8f;
            RetryWaitTimeLong = 20f;
        }

        public int MaxRetries { get; set; }

        public float RequestTimeoutFast { get; set; }

        public float RequestTimeoutMed { get; set; }

        public float RequestTimeoutLong { get; set; }

        public float RetryWaitTimeFast { get; set; }

        public float RetryWaitTimeMed { get; set; }

        public float RetryWaitTimeLong { get; set; }

        /// <summary>
        /// Keys are lowercase with underscores; for example, request_timeout_fast sets
        /// RequestTimeoutFast.
        /// </summary>
        public static RequestMakerSettings FromJson(JsonNode json)
        {
            var rms = new RequestMakerSettings();

            // The retry count is read as an integer, and every other key as a float.
            if (json.HasField("max_retries"))
                rms.MaxRetries = json["max_retries"].i;

            if (json.HasField("request_timeout_fast"))
                rms.RequestTimeoutFast = json["request_timeout_fast"].f;

            if (json.HasField("request_timeout_med"))
                rms.RequestTimeoutMed = json["request_timeout_med"].f;

            if (json.HasField("request_timeout_long"))
                rms.RequestTimeoutLong = json["request_timeout_long"].f;

            if (json.HasField("retry_wait_time_fast"))
                rms.RetryWaitTimeFast = json["retry_wait_time_fast"].f;

            if (json.HasField("retry_wait_time_med"))
                rms.RetryWaitTimeMed = json["retry_wait_time_med"].f;

            if (json.HasField("retry_wait_time_long"))
                rms.RetryWaitTimeLong = json["retry_wait_time_long"].f;

            return rms;
        }
    }
}
