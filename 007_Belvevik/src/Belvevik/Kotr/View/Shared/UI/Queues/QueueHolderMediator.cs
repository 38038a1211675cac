/*
 * Listens for task events for a QueueHolder, subscribing in the constructor and unsubscribing in
 * OnDestroy. A started task is shown as a side-bar message. Both started and collected tasks call
 * PeriodicUpdate at once.
 */
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.View.Shared.UI;
using static Belvevik.Kotr.Model.QueueData;

namespace Belvevik.Kotr.View.Shared.UI.Queues {
	public class QueueHolderMediator : BaseMediator {
		public delegate void QueueWindowHidden();

		private QueueHolder _ui;
		public QueueWindowHidden OnQueueWindowHidden;

		public QueueHolderMediator(QueueHolder ui) {
			_ui = ui;
			RegisterEvents();
		}

		public override void RegisterEvents () {
			base.RegisterEvents ();
			TaskEvents.OnTaskStarted += QueueItemStarted;
			TaskEvents.OnTaskCollected += UpdateNow;
		}

		public override void OnDestroy() {
			base.OnDestroy();
			TaskEvents.OnTaskStarted -= QueueItemStarted;
			TaskEvents.OnTaskCollected -= UpdateNow;
		}

		void UpdateNow(QueueType type) {
			PeriodicUpdate();
		}

		void QueueItemStarted(QueueType type) {
			// Any task type other than BUILDER and RESEARCHER falls back to Recruiters.
			QueueSideBar.QueueType newType = QueueSideBar.QueueType.Recruiters;
			switch (type) {
				case QueueType.BUILDER:
					newType = QueueSideBar.QueueType.Builders;
					break;
				case QueueType.RESEARCHER:
					newType = QueueSideBar.QueueType.Researchers;
					break;
			}

			_ui.QueueItemStarted(newType);
			PeriodicUpdate();
		}

		void UpgradeComplete(Notification note) {
			PeriodicUpdate();
		}
		void UpgradeCollected(string districtID, int upgradeID) {
			PeriodicUpdate();
		}
		void UpgradeStarted(string districtID, int upgradeID) {
			_ui.QueueItemStarted(QueueSideBar.QueueType.Builders);
			PeriodicUpdate();
		}
	}
}
