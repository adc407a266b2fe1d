// The stand-in game's start: the host program that loads the mods, reading commands from standard input.
namespace StandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var game = new Game(args);
            string line;
            while ((line = System.Console.ReadLine()) != null && game.Run(line)) { }
        }
    }
}
