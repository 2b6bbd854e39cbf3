// Stand-in server: command-line start (dotnet run --project stubs/Server --urls http://127.0.0.1:5080).
internal static class Program
{
    public static void Main(string[] args)
    {
        string url = Environment.GetEnvironmentVariable("ASPNETCORE_URLS");
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--urls" && i + 1 < args.Length) url = args[i + 1];
            else if (args[i].StartsWith("--urls=")) url = args[i].Substring("--urls=".Length);
        }
        if (string.IsNullOrEmpty(url)) url = "http://127.0.0.1:5080";
        // Binds only the first ';'-separated URL; ASP.NET Core binds them all.
        url = url.Split(';')[0];

        var app = StubServer.Start(url);
        Console.WriteLine("stub-server: listening on " + url);
        app.WaitForShutdown();
    }
}
