/*
 * Runs one platform HTTP request and turns its reply into a dispatched response event. Execute
 * asks the subclass for the method, path and body, sends a POST with headers or a GET without
 * them, and passes the triggering event along so that ResponseHandler receives it back in values.
 * ResponseHandler parses the body as JSON, gathers errors with CheckErrors, raises a platform
 * error for the first one, builds the subclass's response event and dispatches it through
 * KotrContext.
 */
using Belvevik.Kotr.Model;
using System.Collections.Generic;
using Belvevik.Kotr.Service;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Events.Platform;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Lumberjack;
using Belvevik.Server.Core.Utils;

namespace Belvevik.Kotr.Controller
{
	public abstract class BasePlatformCommand : BaseCommand
	{
		protected string _platformApiKey;

		protected static readonly string POST_METHOD = "POST";
		protected static readonly string GET_METHOD = "GET";

		public BasePlatformCommand(BaseNetContext context, string platformApiKey) : base(context)
		{
			_platformApiKey = platformApiKey;
		}

		public override void Execute (Event evt) 
		{
	        string httpMethod = HttpMethod(evt);
	        // Any method string other than POST or GET sends nothing and dispatches no response.
	        if (httpMethod.Equals(POST_METHOD))
	        {
	         	context.RequestMaker.DoPost(context.BaseUrl + GetPath(evt), 
		         							GetRequestBody(evt), 
		         							GetHeaders(IsJson()), 
		         							ResponseHandler, 
                                            GetRequestTimeoutTolerance(),
                                            GetRequestRetryTolerance(),
		         							evt);
	        }
	        else if (httpMethod.Equals(GET_METHOD))
	        {
	        	// GET requests carry no custom headers, so the API key and X-Suppress-Codes header
	        	// go out only with POSTs.
	        	context.RequestMaker.DoGetOnly(context.BaseUrl + GetPath(evt),
	        									ResponseHandler,
	        									GetRequestTimeoutTolerance(),
                                                GetRequestRetryTolerance(),
	        									false,
	        									evt);
	        }
		}

		protected override void ResponseHandler(string requestUrl, string responseBody, Dictionary<string, string> responseHeaders, string wwwError, params object[] values)
		{
	        // A transport error is reported right away, but handling continues so the body can
	        // still be parsed and a response event dispatched.
	        if (!string.IsNullOrEmpty(wwwError))
	        {
                int code = ParseUnityWWWError(wwwError);
				KOTRError error = new KOTRError(code, string.Empty, wwwError);
                Accounts.TriggerWebCommErrorEvent(error);
	        }

	        Event trigger = null;
	        // Execute passes the event as the last argument, which arrives here as values[0].
	        // Without it, trigger stays null, and subclasses that read fields from trigger throw
	        // inside the try block and end in the catch.
	        if (values != null && values.Length > 0 && values[0] is Event)
            {
                trigger = (Event)values[0];
            }

	        JsonNode responseNode = null;
	        ResponseEvent responseEvent = null;

			try
			{
				responseNode = new JsonNode(responseBody);
				// Errors are collected before the subclass sees the response, so each
				// GetResponseEvent receives the final list and picks its constructor from it.
				List<KOTRError> errors = CheckErrors(requestUrl, responseNode, wwwError);
				if (errors.Count > 0)
				{
					// Only the first error is raised as a platform error event; the full list
					// still goes to the response event.
					PlatformEvents.TriggerPlatformError(errors[0]);
				}

				responseEvent = GetResponseEvent(responseNode, errors, trigger);
				if (responseEvent != null)
				{
					KotrContext.Instance.Dispatch(responseEvent);
				}
			}
			catch (System.Exception ex)
			{
				// Any exception from parsing or from the subclass's GetResponseEvent ends here. If
				// it happens before Dispatch, no response event is sent, and listeners get a
				// web-communication exception with code -2 instead.
				Logger.LogCommand(Lumberjack.LogLevel.ERROR, string.Format("Error reading/parsing response from platform: {0}", ex.Message));
				Logger.LogCommand(Lumberjack.LogLevel.ERROR, ex.StackTrace);
				KOTRError err = new KOTRError(-2, 
					                          string.Empty, 
					                          string.Format("MALFORMED RESPONSE (for request {0})", requestUrl));
				Accounts.TriggerWebCommExceptionEvent(err);
            }
		}

		public Dictionary<string, string> GetHeaders(bool isJson)
		{
        	// Holds three entries at most: the optional API key, X-Suppress-Codes and
        	// Content-Type.
        	Dictionary<string, string> headers = new Dictionary<string, string>(3);

            // The API key header is left out, not sent empty, when no key was configured.
            if (!string.IsNullOrEmpty(_platformApiKey))
            {
            	headers.Add("X-Api-Key", _platformApiKey);
            }
            headers.Add("X-Suppress-Codes", "1");

            // IsJson changes only the declared content type; the body text comes unchanged from
            // GetRequestBody.
            if (isJson)
            {
            	headers.Add("Content-Type", "application/json");
            }
            else
            {
            	headers.Add("Content-Type", "application/x-www-form-urlencoded");
            }
            return headers;
		}

        virtual protected bool IsJson()
        {
            return false;
        }

        protected string PlatformCodeString(int code, string msg, List<KOTRError> errors)
        {
            // Codes outside the enum still cast, and ToString then yields the number, so 503
            // becomes the string 503 unless it is a named member.
            ServerErrorEnums.Platform status = (ServerErrorEnums.Platform)code;

            // Adds to errors as a side effect, and callers rely on this: the call inside the log
            // statements below is what records the error.
            if (status != ServerErrorEnums.Platform.SUCCESS)
            {
                errors.Add(new KOTRError(code, status.ToString(), msg));
            }
            return status.ToString();
        }

		abstract public string HttpMethod(Event evt);

        protected List<KOTRError> CheckErrors(string requestUrl, JsonNode data, string wwwError)
        {
        	// Two response shapes are recognised: one with http_code, where code is read only when
        	// http_code is not SUCCESS, and one with just code.
        	List<KOTRError> errors = new List<KOTRError>();
        	string serverMsg = "";
            try
            {
            	//check for HTTP_CODE
            	if (data.HasField("http_code"))
            	{
            		int httpCode = data["http_code"].i;
            		// When http_code equals SUCCESS, the code field is ignored even if it holds a
            		// failure.
            		if (httpCode != (int)ServerErrorEnums.Platform.SUCCESS)
            		{
            			int code = data["code"].i;
                        if (data.HasField("msg"))
                        {
                            serverMsg = data["msg"].str;
                        }
            			if (code != (int)ServerErrorEnums.Platform.SUCCESS)
            			{
	            			// PlatformCodeString runs as a log argument but also appends the
	            			// error; moving it out of this call or removing the log would lose the
	            			// error.
	            			LogUtils.LogDebug("HTTP Error From Platform: {0}, request:{1}, wwwError:{2}, code:{3}, data:{4}", PlatformCodeString(code, serverMsg, errors), GetLoggableUrl(requestUrl), wwwError, code, data.print());
            			}
            		}
            	}
                //check for CODE
            	else if (data.HasField("code"))
            	{
            		int code = data["code"].i;
                    if (data.HasField("msg"))
                    {
                        serverMsg = data["msg"].str;
                    }
            		if (code != (int)ServerErrorEnums.Platform.SUCCESS)
            		{
            			LogUtils.LogDebug("Platform Error From Platform: {0}, request:{1} wwwError:{2}, code:{3}", PlatformCodeString(code, serverMsg, errors), GetLoggableUrl(requestUrl), wwwError, code);
            		}
            	} 
            }
            catch (System.Exception ex)
			{
				// A response whose fields cannot be read is recorded as error -3 and logged at
				// INFO rather than thrown.
				string message = string.Format("GetInstanceAccountsCommand:GetResponseEvent Error JSON parsing exception for request {0}. Fields: {1} --- Exception: {2} ", GetLoggableUrl(requestUrl), data, ex.ToString());
				Logger.LogCommand(LogLevel.INFO, message);
				errors.Add(new KOTRError(-3, 
					                     string.Empty, 
					                     string.Format("UNABLE TO PARSE RESPONSE (for request {0})", requestUrl)));
			}
			// A transport error is added after any body errors, so errors[0] is the server's code
			// when both exist. For example, "500 Internal Server Error" adds a 500 error carrying
			// the server msg, if one was read; a parsed code equal to SUCCESS adds nothing.
			if (!string.IsNullOrEmpty(wwwError))
            {
            	int code = ParseUnityWWWError(wwwError);
				LogUtils.LogDebug("HTTP Error From Platform: {0} (for request {1})", PlatformCodeString(code, serverMsg, errors), GetLoggableUrl(requestUrl));
            }
            return errors;
        }

        private static string GetLoggableUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }
            int queryStart = url.IndexOf('?');
            return queryStart < 0 ? url : url.Substring(0, queryStart);
        }
	}
}
