// The start: `dotnet run --project play [savefile]`, then one command a line (see README.md).
using System;

namespace DarkBloodPlay
{
    static class Program
    {
        static void Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            Game game = new Game(Console.Out, args.Length > 0 ? args[0] : "darkblood.save");
            game.Start();
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                game.Run(line);
            }
        }
    }
}
