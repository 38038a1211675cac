// Stand-in for the game's servers (not the real servers): the program that starts them all on one port.
//
// Layout: one port on 127.0.0.1 (the first argument, else env STANDIN_PORT, else 5080), path prefixes:
//   /platform/v1/...           accounts/platform server: sessions, accounts, sign-in methods, instance accounts, terms,
//                              name change, chests, store items, receipts (refused: unpaid), leaderboards, tournaments,
//                              live-ops messages, push topics, products/1 (maintenance status) and its settings
//                              (test = game settings, VERSION = allowed client versions, OptionsWindow), events, hardware
//   /game/<endpoint>           game server: POST, JSON body, session in X-AUTH-SESSION-ID (004 Model/GameServerEndpoints.cs)
//   /files/endpoints/<version> endpoints document; /files/assets/assetManifest_<suffix>.json, /files/assets/<name>.bundle,
//                              /files/assets/craftingManifest.json; /files/localization/VERSION and <Language>.txt;
//                              /files/tos.html, release-notes.txt, support.html, community.html, checkout.html
//   / and /chat                chat server: web socket (the client connects to ws://<chat-server>/ with chat-server "host:port")
//   /analytics/register, /analytics/event   analytics collector: receives, logs, answers 200
//   /sentry/api/<project>/store/            crash reports: receives, logs, answers 200
//   /admin/maintenance?on=true|false[&message=..]  /admin/versions?allowed=1.4,1.5  /admin/clock?advance=<seconds>
//   /admin/attack?attacker=<account id>&target=<account id>[&districts=KEEP,FOOD_PRODUCTION]  (POST: a march on target)
//   /admin/players  /admin/players/<account id>    (GET: the players and one player's state)
//   /admin/chat?open=false|true                   (POST: a chat outage: connections dropped, new ones refused; and its end)
// The addresses the client's game-config must hold are in coord/notes/servers.md.
using StandIn.Servers;

string arg = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("STANDIN_PORT");
int port = int.TryParse(arg, out int p) ? p : 5080;
WebApplication app = StandInServers.Start(port);
await app.WaitForShutdownAsync();
