// Stand-in for the game's chat server (not the real server): a web socket relay of the JSON commands that 002's
// Channel, PrivateMessageChannel, BroadcastChannel and IdentifyMessage build. identify names the connection;
// join_channel joins a channel; get_channel_history answers its history; channel_message goes to every member of the channel (the
// sender too); private_message goes to the channels named after the receiver and the sender, which each client joins
// as its private channel; leave_channel leaves; broadcast goes to everyone. Messages go out as
// {"call":"channel_message","channel","message","timestamp"} (timestamp in ms), as Channel.AcceptCommand reads them.
// POST /admin/chat?open=false drops every chat connection and refuses new ones (a chat outage) until open=true.
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;

namespace StandIn.Servers;

public sealed class ChatServer
{
    const int HistoryLength = 50;

    sealed class Client
    {
        public WebSocket Socket;
        public string Name;
        public readonly HashSet<string> Channels = new HashSet<string>();
        public readonly SemaphoreSlim SendLock = new SemaphoreSlim(1, 1);
    }

    readonly object _lock = new object();
    readonly List<Client> _clients = new List<Client>();
    readonly Dictionary<string, List<JsonObject>> _history = new Dictionary<string, List<JsonObject>>();
    bool _open = true;

    /// <summary>The client connects to ws://host:port/ (its chat address is "host:port"), so the socket is taken at / and /chat.</summary>
    public void Map(WebApplication app)
    {
        app.Use(async (ctx, next) =>
        {
            if (ctx.WebSockets.IsWebSocketRequest && (ctx.Request.Path == "/" || ctx.Request.Path == "/chat"))
            {
                if (_open) await Serve(await ctx.WebSockets.AcceptWebSocketAsync());
                else ctx.Response.StatusCode = StatusCodes.Status503ServiceUnavailable;
            }
            else
                await next();
        });
        app.MapPost("/admin/chat", (bool open) =>
        {
            lock (_lock)
            {
                _open = open;
                if (!open) foreach (Client c in _clients) c.Socket.Abort();
            }
            StandInServers.Log("admin", "chat " + (open ? "open" : "dropped and closed"));
            return Results.Ok();
        });
    }

    async Task Serve(WebSocket socket)
    {
        Client client = new Client { Socket = socket };
        lock (_lock) _clients.Add(client);
        StandInServers.Log("chat", "connected");
        byte[] buffer = new byte[16384];
        try
        {
            while (socket.State == WebSocketState.Open)
            {
                using MemoryStream text = new MemoryStream();
                WebSocketReceiveResult r;
                do
                {
                    r = await socket.ReceiveAsync(buffer, CancellationToken.None);
                    text.Write(buffer, 0, r.Count);
                } while (!r.EndOfMessage && r.MessageType != WebSocketMessageType.Close);
                if (r.MessageType == WebSocketMessageType.Close) break;
                JsonObject command = null;
                try { command = JsonNode.Parse(Encoding.UTF8.GetString(text.ToArray())) as JsonObject; } catch (System.Text.Json.JsonException) { }
                if (command != null) await Handle(client, command);
            }
            if (socket.State == WebSocketState.CloseReceived) await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
        }
        catch (WebSocketException) { }
        finally
        {
            lock (_lock) _clients.Remove(client);
            StandInServers.Log("chat", (client.Name ?? "?") + " disconnected");
        }
    }

    async Task Handle(Client client, JsonObject command)
    {
        string call = J.S(command["call"]), channel = J.S(command["channel"]);
        List<(Client, JsonObject)> outgoing = new List<(Client, JsonObject)>();
        lock (_lock)
        {
            switch (call)
            {
                case "identify":
                    client.Name = J.S(command["name"]);
                    break;
                case "join_channel":
                    if (!string.IsNullOrEmpty(channel)) client.Channels.Add(channel);
                    break;
                case "get_channel_history":
                    if (string.IsNullOrEmpty(channel)) break;
                    foreach (JsonObject old in History(channel)) outgoing.Add((client, old));
                    break;
                case "leave_channel":
                    client.Channels.Remove(channel ?? "");
                    break;
                case "channel_message":
                    if (string.IsNullOrEmpty(channel)) break;
                    client.Channels.Add(channel);
                    Post(channel, J.S(command["message"]), outgoing);
                    break;
                case "private_message":
                    string to = J.S(command["dest_name"]);
                    if (string.IsNullOrEmpty(to)) break;
                    Post(to, J.S(command["message"]), outgoing);
                    if (client.Name != null && client.Name != to) Post(client.Name, J.S(command["message"]), outgoing);
                    break;
                case "broadcast":
                    JsonObject all = new JsonObject { ["call"] = "broadcast", ["message"] = J.S(command["message"]), ["timestamp"] = Timestamp() };
                    foreach (Client c in _clients) outgoing.Add((c, all));
                    break;
            }
        }
        StandInServers.Log("chat", (client.Name ?? "?") + ": " + call + (channel != null ? " " + channel : "") + (call == "private_message" ? " to " + J.S(command["dest_name"]) : ""));
        foreach ((Client to, JsonObject message) in outgoing) await Send(to, message);
    }

    List<JsonObject> History(string channel)
    {
        if (!_history.TryGetValue(channel, out List<JsonObject> list)) _history[channel] = list = new List<JsonObject>();
        return list;
    }

    void Post(string channel, string message, List<(Client, JsonObject)> outgoing)
    {
        JsonObject command = new JsonObject { ["call"] = "channel_message", ["channel"] = channel, ["message"] = message, ["timestamp"] = Timestamp() };
        List<JsonObject> history = History(channel);
        history.Add(command);
        if (history.Count > HistoryLength) history.RemoveAt(0);
        foreach (Client c in _clients)
            if (c.Channels.Contains(channel)) outgoing.Add((c, command));
    }

    static long Timestamp() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

    static async Task Send(Client client, JsonObject message)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(J.Text(message));
        await client.SendLock.WaitAsync();
        try
        {
            if (client.Socket.State == WebSocketState.Open)
                await client.Socket.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None);
        }
        catch (WebSocketException) { }
        finally { client.SendLock.Release(); }
    }
}
