// Stand-in for the game's servers (not the real servers): starts the platform, game, files, chat, analytics and
// crash report stand-ins on one port of 127.0.0.1, sharing one in-memory World. Program.cs and tests both start it.
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace StandIn.Servers;

public static class StandInServers
{
    /// <summary>
    /// Starts the stand-ins on http://127.0.0.1:port (port 0 picks a free one; see World.BaseUrl) with the data files of
    /// dataDir (default: the data folder next to the program, or stubs/Servers/data above it). The World they share is
    /// app.Services.GetRequiredService&lt;World&gt;(). Stop with app.StopAsync().
    /// </summary>
    public static WebApplication Start(int port, string dataDir = null)
    {
        World world = new World(dataDir ?? FindDataDir());
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.WebHost.UseUrls("http://127.0.0.1:" + port);
        builder.Logging.ClearProviders();
        builder.Services.AddSingleton(world);
        WebApplication app = builder.Build();
        // The payments commands' paths start with a slash after the base address that ends with one ("...platform//v1/...").
        app.Use((ctx, next) =>
        {
            ctx.Request.Path = new PathString(Regex.Replace(ctx.Request.Path.Value ?? "/", "/{2,}", "/"));
            return next();
        });
        app.UseWebSockets();
        new ChatServer().Map(app);
        app.UseRouting();
        PlatformServer.Map(app, world);
        GameServer.Map(app, world);
        FilesServer.Map(app, world);
        Collectors.Map(app, world);
        app.StartAsync().GetAwaiter().GetResult();
        string address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        world.BaseUrl = address.TrimEnd('/');
        Log("servers", "listening on " + world.BaseUrl + " with data from " + world.DataDir);
        return app;
    }

    public static void Log(string area, string line)
    {
        Console.WriteLine("[" + DateTime.UtcNow.ToString("HH:mm:ss.fff") + " " + area + "] " + line);
    }

    static string FindDataDir()
    {
        string local = Path.Combine(AppContext.BaseDirectory, "data");
        if (File.Exists(Path.Combine(local, "static_model.json"))) return local;
        for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
        {
            string candidate = Path.Combine(d.FullName, "stubs", "Servers", "data");
            if (Directory.Exists(candidate)) return candidate;
        }
        throw new DirectoryNotFoundException("No stand-in server data folder (stubs/Servers/data) found from " + AppContext.BaseDirectory);
    }
}
