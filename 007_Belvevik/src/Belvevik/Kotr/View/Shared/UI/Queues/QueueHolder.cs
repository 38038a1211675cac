/*
 * Ties the queue side bar to the queue window through the UI state manager. Hiding the side bar
 * opens QueueWindow if it is not already on the state manager's stack. When that window is later
 * hidden, the side bar is shown again, and HideQueue does the same from code. A
 * QueueHolderMediator created in Awoken handles task events.
 */
using UnityEngine;
using Belvevik.Shared.UI;
using Belvevik.Shared.Animations;
using System;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Services;

namespace Belvevik.Kotr.View.Shared.UI.Queues {
	public class QueueHolder : MediatedUi, IUIManaged {
		[SerializeField] private QueueSideBar _sideBar;
		QueueWindow _queueWindow;

		IUIStateManager _stateManager;

		protected override void Awoken() {
			_stateManager = ClientSingleton.Instance.UIStateManager;
			_mediator = new QueueHolderMediator(this);
			UpdateInterval = 0.1f;
		}

		private void Start()
		{
			// Unsubscribing before subscribing keeps a single subscription for each handler.
			_sideBar.OnSideBarHide -= ShowWindow;
			_sideBar.OnSideBarHide += ShowWindow;

			Belvevik.StateManager.Client.Events.UIStateManagerEvents.OnUIHiddenDelegate -= OnUIHidden;
			Belvevik.StateManager.Client.Events.UIStateManagerEvents.OnUIHiddenDelegate += OnUIHidden;
		}

		protected override void OnDestroy()
		{
			// The UI-hidden event is static and would keep referring to this object, so the
			// handler is removed on destroy.
			base.OnDestroy();
			_sideBar.OnSideBarHide -= ShowWindow;

			Belvevik.StateManager.Client.Events.UIStateManagerEvents.OnUIHiddenDelegate -= OnUIHidden;
		}

		#region IUIManaged implementation
		public void InitUIFromCache(params object[] args)
		{

		}
		public void ShowUI(OnAnimationCompleted callback)
		{

		}
		public void HideUI(OnAnimationCompleted callback)
		{

		}
		public void ReturnUIToCache()
		{

		}
		#endregion


		private void OnUIHidden(string resourceId, string onTopResourceId)
		{
			// Only the hiding of QueueWindow brings the side bar back; other UIs are ignored.
			if(resourceId.Equals("QueueWindow") )
				_sideBar.ShowSideBar();
		}
	
		public void ShowWindow() {

			// Skipping when QueueWindow is already on the stack stops a second window from being
			// created.
			if(_stateManager.GetFromStack("QueueWindow") == null)
			{
				_queueWindow = _stateManager.InstantiateUI("QueueWindow").GetComponent<QueueWindow>();
				_stateManager.ShowUI(_queueWindow.gameObject);

			}
		}
	
		public void ShowQueue() {
			_sideBar.HideSideBar(null);
		}
	
		public void ShowQueue(BuildColumnType type) {
			ShowQueue();
			// Relies on _queueWindow having been set by ShowWindow, which HideSideBar triggers
			// synchronously through OnSideBarHide.
			_queueWindow.PopulateWithQueueFull(type);
		}
	
		public void HideQueue() {
			if(_queueWindow != null) {
				_queueWindow.HideQueue();
				_queueWindow = null;
				_sideBar.ShowSideBar();
			}
		}
	
		public void QueueItemStarted(QueueSideBar.QueueType type) {
		}
	
		public void QueueItemFinished(QueueSideBar.QueueType type) {
			_sideBar.QueueItemFinished(type);
		}

		public void SetSideBarData(int buildQueueItems, bool builderCollect, int recruitQueueItems, bool recruiterCollect, int researchQueueItems, bool researchCollect) {
			_sideBar.SetData(buildQueueItems, builderCollect, recruitQueueItems, recruiterCollect, researchQueueItems, researchCollect);
		}

	} 
}
