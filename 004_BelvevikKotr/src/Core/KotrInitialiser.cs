/*
 * Fills a ServerContext with the JSON parsers and game services it uses. RegisterParsers first
 * installs the root and error parsers through their own setters, then registers 30 further
 * parsers, most of them built with the context's DateTimeFactory. RegisterServices constructs 25
 * services, each given the same context it is being registered into. RegisterModelPools adds
 * nothing. Because parsers read ctx.Internals.DateTimeFactory while being built, that factory must
 * already be set on the context when RegisterParsers runs.
 */
using Belvevik.Server.Core;
using Belvevik.Kotr.Core;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Parse;
using Belvevik.Kotr.Service;

namespace Belvevik.Kotr.Core
{
    /// <summary>
    /// Its three Register methods each take the context to fill rather than storing one, so a
    /// single instance can set up more than one ServerContext.
    /// </summary>
    public class KotrInitialiser : ContextInitialiser
    {
        public KotrInitialiser() : base() { }

        /// <summary>
        /// Each call creates new parser instances, so calling it twice on one context registers a
        /// second set of objects.
        /// </summary>
        public void RegisterParsers(ServerContext ctx)
        {
            // The root parser is built with the date factory, while the error parser below takes
            // no arguments.
            ctx.Internals.Parsers.SetRootParser(new RootResponseParser(ctx.Internals.DateTimeFactory));
            ctx.Internals.Parsers.SetErrorParser(new ErrorParser());
            // These first four parsers are built without the DateTimeFactory; every parser
            // registered after them receives it.
            ctx.Internals.Parsers.RegisterParser(new HarvestedResourcesParser());
            ctx.Internals.Parsers.RegisterParser(new PendingTaskParser());
            ctx.Internals.Parsers.RegisterParser(new ScoutReportParser());
            ctx.Internals.Parsers.RegisterParser(new CraftResultParser());
            // From here on every parser is built with ctx.Internals.DateTimeFactory, which is read
            // again at each construction.
            ctx.Internals.Parsers.RegisterParser(new KingdomParser(ctx.Internals.DateTimeFactory));
            ctx.Internals.Parsers.RegisterParser(new TileListParser(ctx.Internals.DateTimeFactory));
            ctx.Internals.Parsers.RegisterParser(new MilitaryParser(ctx.Internals.DateTimeFactory));
            ctx.Internals.Parsers.RegisterParser(new InventoryParser(ctx.Internals.DateTimeFactory));
            ctx.Internals.Parsers.RegisterParser(new DistrictsParser(ctx.Internals.DateTimeFactory));
            ctx.Internals.Parsers.RegisterParser(new ResourcesParser(ctx.Internals.DateTimeFactory));
            ctx.Internals.Parsers.RegisterParser(new BuffGroupParser(ctx.Internals.DateTimeFactory));
            ctx.Internals.Parsers.RegisterParser(new TaskQueueParser(ctx.Internals.DateTimeFactory));
            ctx.Internals.Parsers.RegisterParser(new WorldStateParser(ctx.Internals.DateTimeFactory));
            ctx.Internals.Parsers.RegisterParser(new BlacksmithParser(ctx.Internals.DateTimeFactory));
            ctx.Internals.Parsers.RegisterParser(new StaticGridParser(ctx.Internals.DateTimeFactory));
            ctx.Internals.Parsers.RegisterParser(new PveTargetsParser(ctx.Internals.DateTimeFactory));
            ctx.Internals.Parsers.RegisterParser(new PublicPathParser(ctx.Internals.DateTimeFactory));
            ctx.Internals.Parsers.RegisterParser(new KingdomInfoListParser(ctx.Internals.DateTimeFactory));
            ctx.Internals.Parsers.RegisterParser(new AllianceInfoListParser(ctx.Internals.DateTimeFactory));
            ctx.Internals.Parsers.RegisterParser(new CommanderInfoParser(ctx.Internals.DateTimeFactory));
            ctx.Internals.Parsers.RegisterParser(new DynamicGridParser(ctx.Internals.DateTimeFactory));
            ctx.Internals.Parsers.RegisterParser(new LoginReportParser(ctx.Internals.DateTimeFactory));
            ctx.Internals.Parsers.RegisterParser(new StaticModelParser(ctx.Internals.DateTimeFactory));
            ctx.Internals.Parsers.RegisterParser(new NotificationParser(ctx.Internals.DateTimeFactory));
            ctx.Internals.Parsers.RegisterParser(new BattleResultsParser(ctx.Internals.DateTimeFactory));
            ctx.Internals.Parsers.RegisterParser(new ShrineTileListParser(ctx.Internals.DateTimeFactory));
            ctx.Internals.Parsers.RegisterParser(new ScoutReportListParser(ctx.Internals.DateTimeFactory));
            ctx.Internals.Parsers.RegisterParser(new PendingBattlesParsers(ctx.Internals.DateTimeFactory));
            ctx.Internals.Parsers.RegisterParser(new StaticCraftingModelParser(ctx.Internals.DateTimeFactory));
            ctx.Internals.Parsers.RegisterParser(new ConfigUpdateParser(ctx.Internals.DateTimeFactory));
        }

        /// <summary>
        /// Each service constructor receives the full ServerContext, so it has access to the same
        /// Api and Internals that this method is filling.
        /// </summary>
        public void RegisterServices(ServerContext ctx)
        {
            // Services are created and registered one at a time in this order. A service therefore
            // cannot assume that later ones in the list already exist while its constructor runs.
            ctx.Api.Services.RegisterService(new PveService(ctx));
            ctx.Api.Services.RegisterService(new GameService(ctx));
            ctx.Api.Services.RegisterService(new BuffService(ctx));
            ctx.Api.Services.RegisterService(new RealmService(ctx));
            ctx.Api.Services.RegisterService(new BattleService(ctx));
            ctx.Api.Services.RegisterService(new DefenseService(ctx));
            ctx.Api.Services.RegisterService(new DistrictService(ctx));
            ctx.Api.Services.RegisterService(new CraftingService(ctx));
            ctx.Api.Services.RegisterService(new ProducerService(ctx));
            ctx.Api.Services.RegisterService(new WorldMapService(ctx));
            ctx.Api.Services.RegisterService(new MilitaryService(ctx));
            ctx.Api.Services.RegisterService(new ScoutingService(ctx));
            ctx.Api.Services.RegisterService(new EquipmentService(ctx));
            ctx.Api.Services.RegisterService(new CommanderService(ctx));
            ctx.Api.Services.RegisterService(new SettlementService(ctx));
            ctx.Api.Services.RegisterService(new MarketplaceService(ctx));
            ctx.Api.Services.RegisterService(new NotificationService(ctx));
            ctx.Api.Services.RegisterService(new ConquerableTileService(ctx));
            ctx.Api.Services.RegisterService(new ConfigUpdateService(ctx));
            ctx.Api.Services.RegisterService(new GameEventService(ctx));
            ctx.Api.Services.RegisterService(new PathService(ctx));
            ctx.Api.Services.RegisterService(new KingdomInfoService(ctx));
            ctx.Api.Services.RegisterService(new AllianceInfoService(ctx));
            ctx.Api.Services.RegisterService(new InfoAggregratorService(ctx));
            ctx.Api.Services.RegisterService(new WorkerService(ctx));
        }

        /// <summary>
        /// Intentionally empty: no model pools are registered for this context.
        /// </summary>
        public void RegisterModelPools(ServerContext ctx)
        {
        }
    }
}
