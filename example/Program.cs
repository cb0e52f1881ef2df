using System;

/// <summary>
/// Starts the game: builds the scene, runs its first second, then reads one command a line and
/// prints the screen after each. "--id ID" runs it as a build with another package id.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string identifier = args.Length == 2 && args[0] == "--id" ? args[1] : Scene.PackageId;
        var host = new Host(Scene.Build(identifier));
        host.Frames(60);
        while (!host.quit)
        {
            Console.Write(host.Screen());
            string line = Console.ReadLine();
            if (line == null)
            {
                host.Quit();
                break;
            }
            if (Console.IsInputRedirected)
            {
                Console.WriteLine("> " + line);
            }
            string note = host.Run(line);
            if (note != string.Empty)
            {
                Console.WriteLine(note);
            }
        }
    }
}
