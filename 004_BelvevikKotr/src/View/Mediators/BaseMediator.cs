#region Namespaces

using Belvevik.Gripeclient.Api;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.RoboPuppy;
using UnityEngine;
using Event = Belvevik.RoboPuppy.Event;

#endregion

namespace Belvevik.Kotr.View.Mediators
{
    /// <summary>
    ///     A mediator is part of the MVC pattern.
    ///     RoboPuppy provides the lowest level (base level) mediation contracts.
    ///     Instances which extend this class are responsible for the following:
    ///     - Controlling spawning of the mediator's View
    ///     - Controlling destruction of the mediator's View
    ///     - Updating the mediator's View based on the Model, when necessary
    ///     - Changing the Model based on data from the Service layer, when necessary
    /// </summary>
    public abstract class BaseMediator : Mediator
    {
        #region Constructors/Initialization/Cleanup

        /// <summary>
        /// Base initialization ties the mediator to the shared KotrContext, and the constructor
        /// raises a construction event.
        /// </summary>
        public BaseMediator() : base(KotrContext.Instance)
        {
            // This subscribes to manual service refreshes before fetching the services for the
            // first time.
            Events.Mediator.OnServicesNeedRefresh += Refresh;
            SetupServices();
            // BaseActiveCount goes up on every construction and down only in OnDestroy, so it
            // counts mediators whose OnDestroy has not yet run.
            ++BaseActiveCount;
            Events.Mediator.TriggerMediatorConstructed(this.ToString());
        }

        /// <summary>
        /// The finalizer unsubscribes again in case OnDestroy was never called. Removing a handler
        /// that is not subscribed has no effect on a C# event.
        /// </summary>
        ~BaseMediator()
        {
            Events.Mediator.OnServicesNeedRefresh -= Refresh;
        }

        /// <summary>
        /// Overrides must call the base so the handler is removed and the active count stays
        /// balanced.
        /// </summary>
        public virtual void OnDestroy()
        {
            Events.Mediator.OnServicesNeedRefresh -= Refresh;
            --BaseActiveCount;
            Events.Mediator.TriggerMediatorDestroyCalled(this.ToString());
        }

        #endregion

        #region Service Controller Helpers

        /// <summary>
        /// The game-server services below are looked up on every access, so they always reflect the
        /// current ServerContext and are never cached.
        /// </summary>
        protected SettlementService SettlementService
        {
            get { return KotrContext.Instance.ServerContext.Api.Services.GetService<SettlementService>(); }
        }

        protected CommanderService CommanderService
        {
            get { return KotrContext.Instance.ServerContext.Api.Services.GetService<CommanderService>(); }
        }

        protected CraftingService CraftingService
        {
            get { return KotrContext.Instance.ServerContext.Api.Services.GetService<CraftingService>(); }
        }

        protected DefenseService DefenseService
        {
            get { return KotrContext.Instance.ServerContext.Api.Services.GetService<DefenseService>(); }
        }

        protected BuffService BuffService
        {
            get { return KotrContext.Instance.ServerContext.Api.Services.GetService<BuffService>(); }
        }

        protected DistrictService DistrictService
        {
            get { return KotrContext.Instance.ServerContext.Api.Services.GetService<DistrictService>(); }
        }

        protected MarketplaceService MarketplaceService
        {
            get { return KotrContext.Instance.ServerContext.Api.Services.GetService<MarketplaceService>(); }
        }

        protected ProducerService ProducerService
        {
            get { return KotrContext.Instance.ServerContext.Api.Services.GetService<ProducerService>(); }
        }

        protected MilitaryService MilitaryService
        {
            get { return KotrContext.Instance.ServerContext.Api.Services.GetService<MilitaryService>(); }
        }

        protected BattleService BattleService
        {
            get { return KotrContext.Instance.ServerContext.Api.Services.GetService<BattleService>(); }
        }

		protected PveService PveService
		{
			get { return KotrContext.Instance.ServerContext.Api.Services.GetService<PveService>(); }
		}

		protected WorldMapService WorldMapService
		{
			get { return KotrContext.Instance.ServerContext.Api.Services.GetService<WorldMapService>(); }
		}

		protected ScoutingService ScoutingService
		{
			get { return KotrContext.Instance.ServerContext.Api.Services.GetService<ScoutingService>(); }
		}

        protected PathService PathService
		{
			get { return KotrContext.Instance.ServerContext.Api.Services.GetService<PathService>(); }
		}

        /// <summary>
        ///     Provides the InfoService for querying KingdomInfo objects
        /// </summary>
        protected IInfoService<KingdomInfo> KingdomInfoService
        {
            get{ return KotrContext.Instance.ServerContext.Api.Services.GetService<KingdomInfoService>(); }
        }

		/// <summary>
		///     Provides the InfoService for querying AllianceInfo objects
		/// </summary>
		protected AllianceInfoService AllianceInfoService
		{
			get{ return KotrContext.Instance.ServerContext.Api.Services.GetService<AllianceInfoService>(); }
		}

        /// <summary>
        ///     Provides the chat service which we use to query player information
        /// </summary>
        protected IChatService ChatService { get; private set; }


        /// <summary>
        ///     Provides the server event service which we use for opt in/out
        /// </summary>
        private IChatService ServerEventService { get; set; }

        protected ConquerableTileService ConquerableTileService
        {
            get { return KotrContext.Instance.ServerContext.Api.Services.GetService<ConquerableTileService>(); }
        }

        protected IInfoAggregatorService InfoAggregratorService
        {
            get { return KotrContext.Instance.ServerContext.Api.Services.GetService<InfoAggregratorService>(); }
        }

        /// <summary>
        ///     Provides the PaymentGatewayService that allows for the purchasing of
        ///     platform specific in-app items such as gold.
        /// </summary>
        protected IPaymentGatewayService PaymentGatewayService { get; private set; }

        /// <summary>
        ///     Provides the accounts service which takes care of creating, logging in and
        ///     modifying accounts.
        /// </summary>
        protected IAccountsService AccountsService { get; private set; }

        /// <summary>
        ///     Provides the leaderboards infoservice which the view uses
        ///     to access leaderboard info.
        /// </summary>
        protected ILeaderboardsService LeaderboardsService { get; private set; }

        /// <summary>
        ///     This is the chest service which the view uses to access
        ///     the Chest Service.
        /// </summary>
        protected IChestService ChestService { get; private set; }

        /// <summary>
        ///     The message service which allows message retrieval and ack
        /// </summary>
        protected IMessagesService MessagesService { get; private set; }

        public static int BaseActiveCount { get; private set; }
        /// <summary>
        ///     Grabs the realm service so derived objects don't need to do so themselves.
        /// </summary>
        public RealmService RealmService
        {
            get { return KotrContext.Instance.ServerContext.Api.Services.GetService<RealmService>(); }
        }

        /// <summary>
        /// Context-level services are cached in properties here; the casts throw if a registered
        /// service does not implement the expected interface.
        /// </summary>
        public void SetupServices()
        {
            ServiceController<KotrContext.ServiceType> serviceController =
                KotrContext.Instance.Services;
            ChatService =
                (IChatService) serviceController.GetService(KotrContext.ServiceType.CHAT_SERVICE);

            ServerEventService =
                (IChatService) serviceController.GetService(KotrContext.ServiceType.SERVER_EVENT_SERVICE);

            PaymentGatewayService =
                (IPaymentGatewayService)
                    serviceController.GetService(KotrContext.ServiceType.PAYMENT_GATEWAY_SERVICE);

            AccountsService =
                (IAccountsService)
                    serviceController.GetService(KotrContext.ServiceType.ACCOUNTS_SERVICE);

            LeaderboardsService =
                (ILeaderboardsService) serviceController.GetService(KotrContext.ServiceType.LEADERBOARDS_SERVICE);

            ChestService =
                (IChestService)
                    serviceController.GetService(KotrContext.ServiceType.CHEST_SERVICE);

            MessagesService =
                (IMessagesService)
                    serviceController.GetService(KotrContext.ServiceType.MESSAGES_SERVICE);
        }

        /// <summary>
        ///     Interesting used for debug/etc. Allows for manually triggering reset of services.
        /// </summary>
        protected virtual void Refresh()
        {
            ServiceController<KotrContext.ServiceType> serviceController =
                KotrContext.Instance.Services;

            AccountsService =
                (IAccountsService)
                    serviceController.GetService(KotrContext.ServiceType.ACCOUNTS_SERVICE);

            MessagesService =
                (IMessagesService)
                    serviceController.GetService(KotrContext.ServiceType.MESSAGES_SERVICE);
        }

        public override void RegisterEvents()
        {
            // Every MODEL_UPDATE context event reaches ModelUpdated, whatever model changed.
            AddContextHandler("MODEL_UPDATE", HandleModelUpdate);
        }
        #endregion

        #region Model Events

        protected void HandleModelUpdate(Event evt)
        {
            ModelUpdated();
        }

        #endregion

        #region Overrides

        /// <summary>
        ///     Periodically called, so that mediators can update itself.
        /// </summary>
        public virtual void PeriodicUpdate()
        {
        }

        /// <summary>
        ///     Called when the model updates.
        /// </summary>
        protected virtual void ModelUpdated()
        {
        }

        #endregion
    }
}
