/*
 * Base MonoBehaviour for UI that hands its work to a mediator. Awake sets up the UI model, the
 * widget map used for errors and three services from the context, then calls the Awoken hook for
 * subclasses. Most other services are looked up from the server context each time their property
 * is read. Subclasses create _mediator themselves. The base forwards periodic ticks to it, tears
 * it down in RemoveMediator and on destroy, and routes error lists to widgets keyed by error type.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Lumberjack;
using Belvevik.Server.Api;
using Belvevik.Shared.UI.API;
using UnityEngine;

/// <summary>
/// Extension of the UI Behaviour adding mediation capabilities.
/// </summary>
namespace Belvevik.Shared.UI
{
	public abstract class MediatedUi : MonoBehaviour
	{

		protected BaseMediator _mediator;
		protected Dictionary<string, UIWidget> _widgets;
		protected List<KOTRError> _localErrors;
		private UiModel _uiModel;

        /// <summary>
        /// Each read goes through the context singleton, so no service reference is kept here.
        /// </summary>
        protected SettlementService SettlementService { get { return KotrContext.Instance.ServerContext.Api.Services.GetService<SettlementService>(); } }
        protected DistrictService DistrictService { get { return KotrContext.Instance.ServerContext.Api.Services.GetService<DistrictService>(); } }
        protected ProducerService ProducerService { get { return KotrContext.Instance.ServerContext.Api.Services.GetService<ProducerService>(); } }
        protected WorkerService WorkerService { get { return KotrContext.Instance.ServerContext.Api.Services.GetService<WorkerService>(); } }
		protected MilitaryService MilitaryService { get { return KotrContext.Instance.ServerContext.Api.Services.GetService<MilitaryService>(); } }
		protected BattleService BattleService { get { return KotrContext.Instance.ServerContext.Api.Services.GetService<BattleService>(); } }
		protected PveService PveService { get { return KotrContext.Instance.ServerContext.Api.Services.GetService<PveService>(); } }
		protected WorldMapService WorldMapService { get { return KotrContext.Instance.ServerContext.Api.Services.GetService<WorldMapService>(); } }
        protected NotificationService NotificationService { get { return KotrContext.Instance.ServerContext.Api.Services.GetService<NotificationService>(); } }
        protected ConquerableTileService ConquerableTilesService { get { return KotrContext.Instance.ServerContext.Api.Services.GetService<ConquerableTileService>(); } }
		protected CommanderService CommanderService { get { return KotrContext.Instance.ServerContext.Api.Services.GetService<CommanderService>(); } }
		protected IInfoService<KingdomInfo> KingdomInfoService { get { return KotrContext.Instance.ServerContext.Api.Services.GetService<KingdomInfoService>(); } }
		protected IInfoService<AllianceInfo> AllianceInfoService { get { return KotrContext.Instance.ServerContext.Api.Services.GetService<AllianceInfoService>(); } }
		protected IInfoAggregatorService AggregatorService { get { return KotrContext.Instance.ServerContext.Api.Services.GetService<InfoAggregratorService>(); } }
        /// <summary>
        /// These three services are set once in Awake, from the context's own service registry
        /// rather than the server API.
        /// </summary>
        protected IAccountsService AccountsService { get; private set; }
        protected BuffService BuffService { get { return KotrContext.Instance.ServerContext.Api.Services.GetService<BuffService>(); } }
        protected CraftingService CraftingService { get { return KotrContext.Instance.ServerContext.Api.Services.GetService<CraftingService>(); } }
        protected EquipmentService EquipmentService { get { return KotrContext.Instance.ServerContext.Api.Services.GetService<EquipmentService>(); } }
		protected GameEventService GameEventService { get { return KotrContext.Instance.ServerContext.Api.Services.GetService<GameEventService>(); } }
        protected IChestService ChestsService { get; private set; }
		protected IMessagesService MessagesService { get; private set; }
        protected RealmService RealmService { get { return KotrContext.Instance.ServerContext.Api.Services.GetService<RealmService>(); } }
		protected PathService PathService { get { return KotrContext.Instance.ServerContext.Api.Services.GetService<PathService>();}}
		protected UiModel UiModel { get { return _uiModel; } }

		public float UpdateInterval
		{
			// Setting the interval restarts the schedule: any running repeat is cancelled, then
			// PeriodicUpdate fires right away and again every value seconds.
			set
			{
				CancelPeriodicUpdate();
				InvokeRepeating("PeriodicUpdate", 0.0f, value);
			}
		}

		private void PeriodicUpdate()
		{
			// Ticks that arrive after RemoveMediator has nulled the mediator are dropped.
			if (_mediator != null)
			{
				_mediator.PeriodicUpdate();
			}
		}

		public virtual void Successful()
		{
		}

		/// <summary>
		/// Clears the stored local errors and resets only the widgets that report they can handle
		/// errors.
		/// </summary>
		public void ResetAllErrors()
		{
			_localErrors.Clear();
			foreach (var widgets in _widgets)
			{
				var value = widgets.Value;
				if (value.CanHandleErrors())
				{
					value.ResetFromError();
				}
			}
		}

		public virtual void HandleError(List<KOTRError> errors)
		{
			// Errors whose type has no registered widget are skipped; a widget matched by several
			// errors gets HandleError once per error.
			foreach (var error in errors)
			{
				UIWidget widget;
				if (_widgets.TryGetValue(error.Type, out widget))
				{
					widget.HandleError(error.Type);
				}
			}
		}

		protected virtual void Awoken()
		{
		}

		/// <summary>
		/// Subclasses that override Awake must call base.Awake, or these fields stay null and
		/// Awoken never runs.
		/// </summary>
		protected virtual void Awake()
		{
			_uiModel = ClientSingleton.Instance.UiModel;
			_widgets = new Dictionary<string, UIWidget>();
			_localErrors = new List<KOTRError>();

			var services = KotrContext.Instance.Services;

			AccountsService = (IAccountsService)services.GetService(KotrContext.ServiceType.ACCOUNTS_SERVICE);
			ChestsService = (IChestService)services.GetService(KotrContext.ServiceType.CHEST_SERVICE);
			MessagesService = (IMessagesService) services.GetService(KotrContext.ServiceType.MESSAGES_SERVICE);

			// Awoken is called last, so subclass setup sees the fields already initialized.
			Awoken();
		}

		protected void RemoveMediator()
		{
			// Ticks are cancelled before the mediator is torn down; a second call only cancels
			// again, since the mediator is already null.
			CancelPeriodicUpdate();
			if (_mediator != null)
			{
				_mediator.OnDestroy();
				_mediator = null;
			}
		}

		protected void CancelPeriodicUpdate()
		{
			// A failure while cancelling is logged as a warning instead of thrown, so teardown
			// carries on.
			try
			{
				if (IsInvoking("PeriodicUpdate"))
				{
					CancelInvoke("PeriodicUpdate");
				}
			}
			catch(Exception e)
			{
				Logger.LogUi(LogLevel.WARN, string.Format("Exception occurred from CancelInvoke (msg: {0})", e.Message));
			}
			
		}

		protected virtual void OnDestroy()
		{
			RemoveMediator();
		}

	}
}
