// Stand-in of the app's web API, as a program: dotnet run --project stubs/Server -- --port P --data DIR
using System;
using System.IO;
using System.Threading;

public static class Program {
    public static void Main(string[] args) {
        int port = 8080;
        string data = Path.Combine(AppContext.BaseDirectory, "data");
        for (int i = 0; i + 1 < args.Length; i += 2) {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            else if (args[i] == "--data") data = args[i + 1];
        }
        using var server = new StubServer(data, port);
        Console.WriteLine("web API stand-in on " + server.BaseUrl + " serving " + server.DataDir);
        Thread.Sleep(Timeout.Infinite);
    }
}
