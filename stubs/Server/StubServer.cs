// Stand-in server: starts the local HTTP stand-in for every web host the app calls, routed by /<host>/<path>.
public static class StubServer
{
    // The state of the server started last (tests read it, e.g. the requests it answered).
    public static ServerData Current { get; private set; }

    // Starts the server on url (non-blocking) and returns the started app; app.StopAsync() stops it.
    // dataDir defaults to the data/ folder beside Server.dll. With port 0, app.Urls holds the bound address.
    public static WebApplication Start(string url = "http://127.0.0.1:5080", string dataDir = null)
    {
        dataDir ??= Path.Combine(Path.GetDirectoryName(typeof(StubServer).Assembly.Location), "data");
        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
        {
            Args = new[] { "--hostBuilder:reloadConfigOnChange=false" },
            ContentRootPath = AppContext.BaseDirectory,
        });
        builder.Logging.ClearProviders();
        var app = builder.Build();
        app.Urls.Clear();
        app.Urls.Add(url);

        var data = Current = new ServerData(dataDir);
        app.Use(async (ctx, next) => { data.Requests.Enqueue(ctx.Request.Method + " " + ctx.Request.Path); await next(); });
        // every service is a static class with Map(WebApplication, ServerData) in its own file
        foreach (var service in typeof(StubServer).Assembly.GetTypes().Where(t => t.IsAbstract && t.IsSealed).OrderBy(t => t.Name))
            service.GetMethod("Map", new[] { typeof(WebApplication), typeof(ServerData) })?.Invoke(null, new object[] { app, data });

        app.MapFallback("{**path}", (HttpContext ctx) =>
        {
            Console.WriteLine($"stub-server: 404 {ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString}");
            return Results.NotFound();
        });

        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }
}
