using System;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Server.Api;
using Belvevik.Server.Events;
using UnityEngine;
using Belvevik.Kotr.Events.Server;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Services;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
	internal class SyncBehaviourTreeNode : BaseMediator, IBehaviourTreeNode
	{
		/// <summary>
		/// Update sets this to waiting once the request is sent, and one of the handlers then moves
		/// it to a completed value.
		/// </summary>
		protected InnerState _state = InnerState.todo;
		private DynamicLoadingNGUIMediator _manager;

		public SyncBehaviourTreeNode( DynamicLoadingNGUIMediator manager )
		{
			_manager = manager;
			RegisterEvents();
		}

		~SyncBehaviourTreeNode()
		{
			GameEvents.OnSyncComplete -= HandleSyncResponse;
		}
		
		protected enum InnerState
		{
			todo,
			waiting,
			completed_ok,
			completed_failed,
			completed_failed_dont_retry
		}

		/// <summary>
		/// Detaches the handlers before marking completed_ok, so a further sync-complete or
		/// network-error event cannot change the settled result for this request.
		/// </summary>
		private void HandleSyncResponse()
		{
			clearEvents();
			_state = InnerState.completed_ok;
			Logger.LogUi( LogLevel.INFO, "Player data loaded." );
			var metric = ClientSingleton.Instance.MetricsManager;
			metric.SendFunnelEvent("fte_p02", "inital_sync_done");
		}

		/// <summary>
		/// A server error keeps the node retryable through completed_failed. The error code becomes
		/// the subtype and the error type becomes the message.
		/// </summary>
		private void ErrorHandler(GSError error)
		{
			_manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN);
			_manager.SetBlackboardValue("load_error_type", null, Events.Startup.DownloadIssueType.sync_failed);
			_manager.SetBlackboardValue("load_error_subtype", null, error.Code);
			_manager.SetBlackboardValue("load_error_message", null, error.Type);
			clearEvents();
			_state = InnerState.completed_failed;
		}

		/// <summary>
		/// Network errors end in completed_failed_dont_retry with subtype 0, so the tree receives
		/// BTN_FAILURE_DONT_RETRY instead of a plain failure.
		/// </summary>
		private void HandleNetworkError(GSError error)
		{
			clearEvents();
			_manager.SetBlackboardValue( "load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN );
			_manager.SetBlackboardValue( "load_error_type", null, Events.Startup.DownloadIssueType.offline ); 
			_manager.SetBlackboardValue( "load_error_subtype", null, 0 ); 
			_manager.SetBlackboardValue( "load_error_message", null, error.Message ); 
			_state = InnerState.completed_failed_dont_retry;
		}


		private void clearEvents()
		{
			this.UnRegisterEvents(null);
			GameEvents.OnSyncComplete -= HandleSyncResponse;
			CoreEvents.OnGSNetworkError -= HandleNetworkError;
		}

		public BehaviourState Update()
		{
			switch( _state )
			{
				case InnerState.todo:
					// Subscribed just before the request goes out, so a network error during this
					// sync ends the node.
					CoreEvents.OnGSNetworkError += HandleNetworkError;
					
					// Both callbacks change the state; the error callback also records
					// blackboard values and marks the node as failed.
					KotrContext.Instance.ServerContext.Api.Services.GetService<GameService>().ForceSyncWithGameServer( new CallbackContainer<int>( 
				   (int useless) =>
					{
						HandleSyncResponse();
					},
				    (GSError error) =>
					{
						ErrorHandler(error);
					})

					);

					// Later ticks in waiting only report running, and the node has no timeout of
					// its own; a wrapper such as TimeoutAfterNSecondsBehaviourTreeNode can bound
					// the wait.
					_state = InnerState.waiting;
					return BehaviourState.BTN_RUNNING;
				case InnerState.waiting:
					return BehaviourState.BTN_RUNNING;
				case InnerState.completed_ok:
					// Set on every tick that reports success, placing the loading progress at 0.6.
					_manager.PercentageComplete = 0.6f;
					return BehaviourState.BTN_SUCCESS;
				case InnerState.completed_failed:
					return BehaviourState.BTN_FAILURE;
				case InnerState.completed_failed_dont_retry:
					return BehaviourState.BTN_FAILURE_DONT_RETRY;
				default:
					return BehaviourState.BTN_FAILURE;
			}
		}

		public void ResetState()
		{
			_state = InnerState.todo;
		}
	}
}
