using System;

// The Player: plays the app as the Unity player would (the run loop comes with issue 5).
public static class Program {
    public static int Main(string[] args) {
        Console.WriteLine("usage: dotnet run --project stubs/Player  (then commands on stdin: screen, click PATH, type PATH TEXT, drag PATH X Y, wait SECONDS, scan NAME, web MESSAGE, send OBJECT METHOD [ARG], quit)");
        return 0;
    }
}
