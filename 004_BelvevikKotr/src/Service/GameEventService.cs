/*
 * Reacts to server events pushed as chat messages and changes the polling rate depending on
 * whether that push connection is up. The constructor subscribes OnEventMessage to the event
 * connection and registers a Kingdom model listener. Tick switches between EventsAndSync and
 * SyncOnly, retuning GameService's periodic sync and PathService's public path loading on each
 * switch. Most events call GameService.ScheduleSync, which throws until ForceSyncWithGameServer's
 * first response has arrived, so such an event received earlier throws inside the handler.
 */
namespace Belvevik.Kotr.Service
{
    using Belvevik.Gripeclient.Api;
    using Belvevik.Gripeclient.Model;
    using Belvevik.Server.Api;
    using Belvevik.Server.Core.Utils;

    using Model;
    using Model.Info;

    using Api;

    public class GameEventService : GSService
    {
        private GSParserRegistry _parsers;
        private ServiceState _state;

        private string _region;
        private string _alliance;

        private IChatService Connection;

        /// <summary>
        /// Poll intervals handed to GameService and PathService. 600 matches GameService's own
        /// ten-minute default.
        /// </summary>
        private readonly int _shortPoll = 10;
        private readonly int _longPoll  = 600;

        /// <summary>
        /// No-op callback, used when an alliance event only needs the AllianceInfoService entry
        /// fetched again.
        /// </summary>
        private static InfoRecievedCallback<AllianceInfo> rm = (userId, info) => { };

        public GameEventService(Belvevik.Server.Core.ServerContext context) : base(context)
        {
            _parsers = context.Internals.Parsers;

            Connection = (IChatService) Context.KotrContext.Instance.Services.GetService(Context.KotrContext.ServiceType.SERVER_EVENT_SERVICE);

            Models.RegisterModelListener<Kingdom>(HandleKingdomUpdate);

            // Removing the handler before adding it keeps it attached only once, even if this
            // connection already had it.
            Connection.OnChatMessage -= OnEventMessage;
            Connection.OnChatMessage += OnEventMessage;

            _state = ServiceState.EventsAndSync;
        }

        public ServiceState GetState()
        {
            return _state;
        }

        /// <summary>
        /// Each case acts only on a state change, so intervals are reset once per disconnect or
        /// reconnect rather than on every tick. While disconnected, sync runs every 10 and public
        /// paths load every 60 (10 * 6). After reconnecting, both go back to 600.
        /// </summary>
        internal override void Tick()
        {
            if(Connection.IsConnected())
            {
                switch(_state)
                {
                    case ServiceState.SyncOnly:
                        GameService game = Services.GetService<GameService>();
                        game.PeriodicSyncInterval = _longPoll;

                        PathService paths = Services.GetService<PathService>();
                        paths.ScheduleLoadPublicPaths(_longPoll);

                        _state = ServiceState.EventsAndSync;
                        break;
                }
            }
            else
            {
                switch(_state)
                {
                    case ServiceState.EventsAndSync:
                        GameService game = Services.GetService<GameService>();
                        game.PeriodicSyncInterval = _shortPoll;

                        PathService paths = Services.GetService<PathService>();
                        paths.ScheduleLoadPublicPaths(_shortPoll * 6);


                        _state = ServiceState.SyncOnly;
                        break;
                }
            }
        }

        private void HandleKingdomUpdate(GSModel model)
        {
            WorldMapService world = Services.GetService<WorldMapService>();
            // For example, our region at X 3, Y 7 gives "region_3_7".
            string region = string.Format("region_{0}_{1}", world.GetOurRegion().X, world.GetOurRegion().Y);
            if(_region != region)
                _region = region;

            string alliance = Services.GetService<SettlementService>().GetAlliance();
            if(_alliance != alliance)
                _alliance = alliance;
        }

        private void OnEventMessage(string channel, ChatMessage chatMessage)
        {
            // Only messages from the "game_server" user are treated as events. The cmd field is a
            // numeric string, so a non-numeric value makes int.Parse throw.
            if(chatMessage.Username.Value == "game_server")
            {
                JsonNode json = new JsonNode(chatMessage.Message.Value);
                BellmanEvents cmd = (BellmanEvents)(int.Parse(json["cmd"].str));

                LogUtils.LogInfo(string.Format("Incoming Server event: {0}", cmd));

                switch(cmd)
                {
                    case BellmanEvents.KingdomSync:
                        // A pushed state arrives as a JSON string nested inside the message and
                        // goes straight to the model parsers. Without it, a full sync is scheduled
                        // instead.
                        if(json.HasFieldValue("state"))
                        {
                            _parsers.RunParsers(new JsonNode(json["state"].str));
                        }
                        else 
                        {
                            Services.GetService<GameService>().ScheduleSync();
                        }
                        break;

                    case BellmanEvents.AllianceSync:
                        Services.GetService<GameService>().ScheduleSync();

                        AllianceInfoService alliances = Services.GetService<AllianceInfoService>();
                        // Passing forceFresh true bypasses any cached entry, so the alliance is
                        // requested from the server again.
                        alliances.Request(json["id"].str, rm, true);
                        break;

                    case BellmanEvents.ConquerableSync:
                        Services.GetService<GameService>().ScheduleSync();
                        break;

                    case BellmanEvents.AllianceShrineLost:
                        if(Connection.IsConnected())
                        {
                        }
                        break;

                    case BellmanEvents.AllianceShrineGained:
                        if(Connection.IsConnected())
                        {
                        }
                        break;

                    case BellmanEvents.BattleCreated:
                        PathService paths = Services.GetService<PathService>();
                        paths.LoadPublicPaths();
                        break;
                }
            }
        }
    }
}
