using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

using Belvevik.Server.Core.Utils;
using Belvevik.Server.System;

namespace Belvevik.Server.Network
{
	internal class HttpClient : IHttpClient
	{
        private delegate WWW RequestGenerator(HttpRequest request);
		private ICoroutineStarter _coroutineStarter;
		private UTF8Encoding _encoding;

		internal HttpClient (ICoroutineStarter coroutineStarter)
		{
			_coroutineStarter = coroutineStarter;
			_encoding = new UTF8Encoding();
		}

		internal override void ExecuteRequest (HttpRequest request, OnRequestComplete callback)
		{
            LogUtils.LogDebug("Executing Request: {0}", request.ToString());
			// Only exceptions thrown while building the WWW or starting the coroutine land here;
			// transfer failures reach the callback instead.
			try {
				HandleRequest(request, callback);
			} catch (global::System.Exception e) {
				LogUtils.LogError ("An error occurred executing request: {0}. Msg: {1}. Trace: {2}", request.ToString(), e.Message, e.StackTrace);
				throw e;
			}
		}

		private void HandleRequest(HttpRequest request, OnRequestComplete callback) {
			// Only PostRequest and GetRequest are dispatched; any other HttpRequest subtype is
			// neither sent nor answered.
			if (request is PostRequest) {
				DoPost(request as PostRequest, callback);
			} else if (request is GetRequest) {
				DoGet(request as GetRequest, callback);
			}
		}

		private void DoPost(PostRequest request, OnRequestComplete callback) {
            _coroutineStarter.StartCoroutine(
				RunRequest(request, GetPostWWW, callback));
		}

		private void DoGet(GetRequest request, OnRequestComplete callback) {
            _coroutineStarter.StartCoroutine (
				RunRequest (request, GetGetWWW, callback));
		}
		
		private WWW GetPostWWW(HttpRequest request) {
			PostRequest httpRequest = request as PostRequest;
            Hashtable headers = new Hashtable();
            // Headers are copied into the Hashtable this WWW constructor takes; the keys come from
            // a dictionary, so Add never meets a duplicate.
            foreach (KeyValuePair<string, string> header in request.Headers) {
                headers.Add(header.Key, header.Value);
            }
            return new WWW(request.URL, _encoding.GetBytes(httpRequest.Body), headers);        
		}
		
		private WWW GetGetWWW(HttpRequest request) {
			GetRequest httpRequest = request as GetRequest;
            return new WWW(httpRequest.UrlWithParams);
		}
		
		private IEnumerator RunRequest(HttpRequest baseRequest, RequestGenerator requestGenerator, OnRequestComplete callback, int attemptNumber = 0) {
			bool isFinished = false;
			float timer = 0.0f;
            // Polling interval; the timeout counter advances by this amount per poll rather than
            // by measured time.
            float yieldTime = 0.2f;
			
			WWW www = requestGenerator (baseRequest);

			while(!isFinished) {
				if(www.isDone) {

					if (!string.IsNullOrEmpty(www.error)) {
                        // attemptNumber starts at 0, so with the default of 3 retries a request
                        // can be tried up to 4 times before giving up.
                        if (attemptNumber < baseRequest.MaxRetries) {
                            LogUtils.LogError("Request {0} failed attempt: {1} with error: {2}. Retrying in {3} seconds.",
                                                 baseRequest.ToString()
                                                , attemptNumber
                                                , www.error
                                                , (int)baseRequest.RetryWaitPolicy);
							// The retry wait is the enum value read as seconds: FAST waits 5, MED
							// 8 and LONG 20. This coroutine then ends, and a new one carries the
							// next attempt.
							yield return new WaitForSeconds((int)baseRequest.RetryWaitPolicy);
							_coroutineStarter.StartCoroutine(RunRequest(baseRequest, requestGenerator, callback, ++attemptNumber));
						} else {
							LogUtils.LogError("Request {0} failed {1} times. Giving Up now.", baseRequest.ToString(), attemptNumber);
							// Giving up after errors is reported as status 503, with the WWW error
							// text as the body.
							callback (new HttpResponse(baseRequest, 503, www.error));
						}
					} else {
						LogUtils.LogDebug("Request {0} Successful, now invoking callback with response data.", baseRequest.ToString());
						callback (new HttpResponse(baseRequest, www.text, www.responseHeaders));
					}
					
					yield break;
				}

                yield return new WaitForSeconds(yieldTime);
                timer += yieldTime;

				// TimeoutPolicy is also read as seconds; for example, MED abandons an attempt once
				// the counter passes 20.
				if (timer > (int) baseRequest.TimeoutPolicy) {
                    if (attemptNumber < baseRequest.MaxRetries) {
                        LogUtils.LogError("Request {0} failed attempt: {1} due to timeout. Retrying now.", baseRequest.ToString(), attemptNumber);
                        www.Dispose();
                        _coroutineStarter.StartCoroutine(RunRequest(baseRequest, requestGenerator, callback, ++attemptNumber));
                    } else {
                        LogUtils.LogError("Request {0} timed out {1} times. Giving up now.", baseRequest.ToString(), attemptNumber);
                        callback(new HttpResponse(baseRequest, 408, "Client triggered timeout"));
                        www.Dispose();
                    }
                    yield break;
				}
			}
		}
	}
}
