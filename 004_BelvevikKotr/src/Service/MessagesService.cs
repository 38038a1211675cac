/*
 * Client-side access to live-ops messages and push topic subscriptions. OverrideUrl binds each
 * request type to a network command on both the shared context bus and a private bus, each with
 * its own command instance for the given address. Message fetches are dispatched on the shared
 * context, and a successful response is cached for GetMessages. Topic changes are dispatched on
 * the private bus, with a one-shot handler on the shared bus that reports the outcome to the
 * caller's callbacks.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Controller;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Utility;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Service
{
	public class MessagesService : BaseService, IMessagesService
	{
		/// <summary>
		/// Private bus, rebuilt by each OverrideUrl call; SetSubscribedTopics dispatches through
		/// it.
		/// </summary>
		private EventBus _eventBus;
		/// <summary>
		/// Topic name sent by SubscribeToDefaultTopicOnly.
		/// </summary>
		public static string DEFAULT_TOPIC = "default";
		/// <summary>
		/// Last successfully fetched messages; null until the first successful response.
		/// </summary>
		private LiveOpsMessages _liveOpsMessages;

		public MessagesService (KotrContext context) : base (context)
		{
			ClearHandlers ();
			// Uses the accounts server address, not the platform services one.
			OverrideUrl (context.AccountsServerAddress);
		}

		public void OverrideUrl(string url)
		{
			_eventBus = new EventBus ();

			// Unmapping before mapping means a repeated OverrideUrl call re-registers the handler
			// rather than adding a second registration.
			KotrContext.Instance.UnmapHandler (EventTypes.GET_LIVEOPS_MESSAGES_RESPONSE, OnLiveOpsMessageUpdate);
			KotrContext.Instance.MapHandler (EventTypes.GET_LIVEOPS_MESSAGES_RESPONSE, OnLiveOpsMessageUpdate);

			// Each command type is registered twice, on the shared bus and on the private one,
			// with separate command objects built from the same url, client version and platform
			// API key.
			KotrContext.Instance.EventBus.MapCommand(EventTypes.GET_LIVEOPS_MESSAGES_REQUEST, 
				new GetLiveOpsMessagesCommand(new BaseCommand.BaseNetContext(KotrContext.Instance.RequestMaker, url, KotrContext.Instance.ClientVersion), KotrContext.Instance.PlatformApiKey));
			_eventBus.MapCommand (EventTypes.GET_LIVEOPS_MESSAGES_REQUEST, 
				new GetLiveOpsMessagesCommand(new BaseCommand.BaseNetContext(KotrContext.Instance.RequestMaker, url, KotrContext.Instance.ClientVersion), KotrContext.Instance.PlatformApiKey));

			KotrContext.Instance.EventBus.MapCommand(EventTypes.GET_SINGLE_LIVEOPS_MESSAGE_REQUEST, 
				new GetLiveOpsSingleMessageCommand(new BaseCommand.BaseNetContext(KotrContext.Instance.RequestMaker, url, KotrContext.Instance.ClientVersion), KotrContext.Instance.PlatformApiKey));
			_eventBus.MapCommand (EventTypes.GET_SINGLE_LIVEOPS_MESSAGE_REQUEST, 
				new GetLiveOpsSingleMessageCommand(new BaseCommand.BaseNetContext(KotrContext.Instance.RequestMaker, url, KotrContext.Instance.ClientVersion), KotrContext.Instance.PlatformApiKey));

			KotrContext.Instance.EventBus.MapCommand(EventTypes.GET_SUBSCRIBED_TOPICS_REQUEST, 
				new GetSubscribedTopicsCommand(new BaseCommand.BaseNetContext(KotrContext.Instance.RequestMaker, url, KotrContext.Instance.ClientVersion), KotrContext.Instance.PlatformApiKey));
			_eventBus.MapCommand (EventTypes.GET_SUBSCRIBED_TOPICS_REQUEST,
				new GetSubscribedTopicsCommand(new BaseCommand.BaseNetContext(KotrContext.Instance.RequestMaker, url, KotrContext.Instance.ClientVersion), KotrContext.Instance.PlatformApiKey));

			KotrContext.Instance.EventBus.MapCommand(EventTypes.SET_SUBSCRIBED_TOPICS_REQUEST,
				new SetSubscribedTopicsCommand(new BaseCommand.BaseNetContext(KotrContext.Instance.RequestMaker, url, KotrContext.Instance.ClientVersion), KotrContext.Instance.PlatformApiKey));
			_eventBus.MapCommand(EventTypes.SET_SUBSCRIBED_TOPICS_REQUEST,
				new SetSubscribedTopicsCommand(new BaseCommand.BaseNetContext(KotrContext.Instance.RequestMaker, url, KotrContext.Instance.ClientVersion), KotrContext.Instance.PlatformApiKey));
		}

		public void ClearHandlers()
		{
		}

		public void SetSubscribedTopics(List<string> topics, CallbackContainer<string> callbacks)
		{
			// Declared before it is assigned so that the lambda can refer to itself when it
			// unmaps.
			RoboEventHandler handler = null;
			handler = (Event evt) =>
			{
				var res = evt as SetSubscribedTopicsResponseEvent;
				// On error the callback receives null; on success it receives the fixed string
				// "Success".
				if (res.Error)
				{
					callbacks.OnError(null);
				}
				else
				{
					callbacks.OnSuccess("Success");
				}
				// Unmapping inside the handler makes it one-shot: it runs for the first
				// SET_SUBSCRIBED_TOPICS_RESPONSE raised on the shared bus and is then removed.
				KotrContext.Instance.EventBus.UnmapHandler(EventTypes.SET_SUBSCRIBED_TOPICS_RESPONSE, handler);
			};
			// Mapped before the request is dispatched, so the handler is already in place whenever
			// the response is raised.
			KotrContext.Instance.EventBus.MapHandler(EventTypes.SET_SUBSCRIBED_TOPICS_RESPONSE, handler);

			var service = (AccountsService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.ACCOUNTS_SERVICE);
			var account = service.GetUserAccount();
			// The request carries the account id, master session id and push device token along
			// with the full topic list passed in.
			_eventBus.Dispatch(new SetSubscribedTopicsEvent(account.InstanceAccountId, account.MasterSessionId, account.PushDeviceToken, topics));
		}

		public void SubscribeToDefaultTopicOnly(CallbackContainer<string> callbacks)
		{
			// Sends a one-element list holding DEFAULT_TOPIC.
			var defaultTopic = new List<string>();
			defaultTopic.Add(DEFAULT_TOPIC);
			SetSubscribedTopics(defaultTopic, callbacks);
		}

		public void UnSubscribeAllTopics(CallbackContainer<string> callbacks)
		{
			// Sends an empty topic list through the same path and callbacks.
			SetSubscribedTopics(new List<string>(), callbacks);
		}

		public void GetSingleLiveOpsMessage(string instanceAccountId, string masterSessionId, String langCode, string msgId)
		{
			// Dispatched on the shared context rather than the private bus; the caller supplies
			// the ids instead of this method reading the account.
			KotrContext.Instance.Dispatch(new GetSingleLiveOpsMessageEvent(instanceAccountId, masterSessionId, langCode, msgId));
		}

		public void GetLiveOpsMessages(string instanceAccountId, string masterSessionId, String langCode)
		{
			KotrContext.Instance.Dispatch(new GetLiveOpsMessagesEvent(instanceAccountId, masterSessionId, langCode));
		}

		private void OnLiveOpsMessageUpdate(Event evt)
		{
			var msgEvent = (GetLiveOpsMessagesResponseEvent)evt;

			// A failed response leaves any previously cached messages in place.
			if (!msgEvent.Error)
			{
				_liveOpsMessages = msgEvent.Messages;
			}
		}

		/// <summary>
		/// Returns the cache only and makes no request, so it stays null until a GetLiveOpsMessages
		/// call has succeeded.
		/// </summary>
		public LiveOpsMessages GetMessages()
		{
			return _liveOpsMessages;
		}
	}
}
