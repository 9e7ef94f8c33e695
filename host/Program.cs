// The start: runs the game and reads the player's commands, one a line, from standard input.
// --verbose also prints what the game writes with Debug.Log.
using System;
using System.Linq;

static class Program
{
    static void Main(string[] args)
    {
        var session = new Session(Console.Out, args.Contains("--verbose"));
        Console.WriteLine("Type help for the commands.");
        session.Start();
        string line;
        while ((line = Console.ReadLine()) != null && session.Do(line))
        {
        }
        session.Quit();
    }
}
