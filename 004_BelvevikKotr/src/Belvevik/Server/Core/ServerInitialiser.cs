/*
 * Builds the server context from a set of dependencies and drives its per-frame work.
 * InitialiseAll creates the HTTP client, then the registries, dispatcher, scheduler, stats and
 * error handler. Only after that does it let the supplied ContextInitialiser register parsers,
 * services and model pools into them. Tick advances the scheduler and then each registered
 * service.
 */
using System.Runtime.CompilerServices;
using Belvevik.Server.Api;
using Belvevik.Server.Core.Utils;
using Belvevik.Server.System;
using Belvevik.Server.Network;
using Belvevik.Server.State;

namespace Belvevik.Server.Core
{
    public class CoreDependencies
    {
        public CoreDependencies()
        {
            // Default sizes handed to the stats manager and the error handler unless the caller
            // changes them.
            this.ErrorStatisticsSampleSize = 20;
            this.ErrorHistorySize = 50;
        }

        public ContextInitialiser ContextInitialiser { get; set; }
        public ICoroutineStarter CoroutineStarter { get; set; }
        public IDateTimeFactory DateTimeFactory { get; set; }
        public NetworkConfig NetworkConfig { get; set; }
        public bool AsyncJsonParsing { get; set; }
        public int ErrorStatisticsSampleSize { get; set; }
        public int ErrorHistorySize { get; set; }
    }

    public class ServerContext
    {
        public PublicComponents Api = new PublicComponents();
        internal InternalComponents Internals = new InternalComponents();

        internal ServerContext()
        {
        }

        public void InitialiseAll(CoreDependencies dependencies)
        {
            InitialiseExternalComponents(dependencies);
            InitialiseCoreComponents(dependencies);

            // Registration needs the registries and the dispatcher created above, and services
            // built here read them from the context in the GSService constructor.
            dependencies.ContextInitialiser.RegisterParsers(this);
            dependencies.ContextInitialiser.RegisterServices(this);
            dependencies.ContextInitialiser.RegisterModelPools(this);

            // The logging table is empty until these lines run, and levels missing from it are
            // refused. So every log call made during initialisation and registration is dropped,
            // and afterwards debug output stays off.
            LogUtils.LoggingConfig[Lumberjack.LogLevel.ERROR] = true;
            LogUtils.LoggingConfig[Lumberjack.LogLevel.INFO] = true;
            LogUtils.LoggingConfig[Lumberjack.LogLevel.WARN] = true;
            LogUtils.LoggingConfig[Lumberjack.LogLevel.DEBUG] = false;
        }

        public void Tick()
        {
            if (Internals != null)
            {
                // Requires InitialiseAll to have run, since the scheduler and the service registry
                // are only created there. Scheduled tasks run before any service ticks.
                Internals.Scheduler.Tick();
                foreach (GSService service in this.Api.Services)
                {
                    service.Tick();
                }
            }
        }

        private void InitialiseCoreComponents(CoreDependencies dependencies)
        {
            this.Api.Models = new GSModelRegistry();
            this.Api.Services = new GSServiceRegistry();
            Internals.ModelPools = new GSModelPoolRegistry();
            Internals.Parsers = new GSParserRegistry();
            // The dispatcher keeps this context and reaches the network client, parsers and stats
            // through it when requests are sent and completed.
            Internals.ReqDispatch = new RequestDispatcher(this, dependencies);
            Internals.Scheduler = new Scheduler(dependencies.DateTimeFactory);
            Internals.Stats = new StatsManager (dependencies.ErrorStatisticsSampleSize);
            Internals.ErrorHandler = new ErrorHandler (dependencies.ErrorHistorySize, dependencies.DateTimeFactory); 
            Internals.DateTimeFactory = dependencies.DateTimeFactory;
            Internals.CoroutineStarter = dependencies.CoroutineStarter;
        }

        private void InitialiseExternalComponents(CoreDependencies dependencies)
        {
            Internals.NetworkClient = new HttpClient(dependencies.CoroutineStarter);
        }

        public class PublicComponents 
        {
            public GSServiceRegistry Services { get; internal set; }
            public GSModelRegistry Models { get; internal set; }
        }

        internal class InternalComponents
        {
            internal GSModelPoolRegistry ModelPools { get; set; }
            internal IHttpClient NetworkClient { get; set; }
            internal GSParserRegistry Parsers { get; set; }
            internal RequestDispatcher ReqDispatch { get; set; }
            internal Scheduler Scheduler { get; set; }
            internal IDateTimeFactory DateTimeFactory { get; set; }
            internal ICoroutineStarter CoroutineStarter { get; set; }
            internal StatsManager Stats { get; set; }
            internal ErrorHandler ErrorHandler { get; set; }
        }
    }
}
