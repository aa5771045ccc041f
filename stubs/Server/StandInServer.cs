// Stands in for the game's servers (the HTTP API under getBaseUrl() and the websocket game server at /lobby/chat), on 127.0.0.1 only.
// In-process: StandInServer.Start("http://127.0.0.1:0") returns the started app; StandInServer.Address(app) is its bound address.
// As its own program: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public static class StandInServer
{
    /// <summary>Builds, maps and starts the server on a loopback URL (port 0 picks a free port); stop it with StopAsync/DisposeAsync.</summary>
    public static WebApplication Start(string url, bool logRequests = false, string identityFile = null)
    {
        WebApplication app = Create(url, logRequests, identityFile);
        app.Start();
        return app;
    }

    /// <summary>The server built and mapped but not started, for adding endpoints first (app.MapGet...).</summary>
    public static WebApplication Create(string url, bool logRequests = false, string identityFile = null)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.WebHost.UseUrls(Loopback(url));
        builder.Logging.ClearProviders();
        builder.Logging.AddSimpleConsole(o => o.SingleLine = true);
        builder.Logging.SetMinimumLevel(logRequests ? LogLevel.Information : LogLevel.Warning);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        builder.Services.AddSingleton(new ApiState(identityFile));
        builder.Services.AddSingleton(new GameServer());
        WebApplication app = builder.Build();
        Map(app);
        return app;
    }

    /// <summary>The address the started server listens on, e.g. http://127.0.0.1:41234.</summary>
    public static string Address(WebApplication app)
    {
        return app.Urls.First().TrimEnd('/');
    }

    /// <summary>The server's in-memory state and settings (min version, downtime, balances...).</summary>
    public static ApiState State(WebApplication app)
    {
        return app.Services.GetRequiredService<ApiState>();
    }

    /// <summary>The websocket game server's tables and settings (bot delay, match wait, turn timeout...).</summary>
    public static GameServer Games(WebApplication app)
    {
        return app.Services.GetRequiredService<GameServer>();
    }

    public static void Map(WebApplication app)
    {
        ILogger log = app.Services.GetRequiredService<ILoggerFactory>().CreateLogger("StandInServer");
        // The game's base URL ends with '/' and the code adds "/ping": like most front ends, treat "//" as "/".
        app.Use(async (context, next) =>
        {
            string path = context.Request.Path.Value ?? "";
            if (path.Contains("//")) context.Request.Path = new PathString(Regex.Replace(path, "/{2,}", "/"));
            log.LogInformation("{Method} {Path}", context.Request.Method, context.Request.Path);
            await next(context);
        });
        app.UseRouting();
        app.UseWebSockets();

        SdkEndpoints.Map(app);
        WalletEndpoints.Map(app);
        ComaEndpoints.Map(app);
        GameServer.Map(app, Games(app));
    }

    static string Loopback(string url)
    {
        var uri = new Uri(url);
        string host = uri.Host == "localhost" ? "127.0.0.1" : uri.Host;
        if (!IPAddress.TryParse(host, out IPAddress ip) || !IPAddress.IsLoopback(ip))
            throw new ArgumentException("The stand-in server listens on loopback only, not " + url);
        return uri.Scheme + "://" + host + ":" + uri.Port;
    }
}

static class ServerProgram
{
    static void Main(string[] args)
    {
        string url = "http://127.0.0.1:5080";
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--urls" && i + 1 < args.Length) url = args[i + 1];
            else if (args[i].StartsWith("--urls=")) url = args[i].Substring("--urls=".Length);
        }
        WebApplication app = StandInServer.Start(url.Split(';')[0], true);
        Console.WriteLine("Stand-in server listening on " + StandInServer.Address(app));
        app.WaitForShutdown();
    }
}
