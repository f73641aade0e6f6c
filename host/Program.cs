using System;
using System.IO;

namespace Host
{
    /// <summary>
    /// The stand-in for the Unity player: `Host [--debug] [--data DIR] [SCRIPT]`.
    /// Boots the GameStart scene, then runs one command a line from SCRIPT or standard input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool debug = false;
            string dataDir = "UserData";
            string script = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--debug") debug = true;
                else if (args[i] == "--data" && i + 1 < args.Length) dataDir = args[++i];
                else script = args[i];
            }

            var player = new Player(debug, dataDir, Console.Out);
            player.Boot();
            TextReader input = script != null ? new StreamReader(script) : Console.In;
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (!player.Run(line))
                {
                    break;
                }
            }
            return player.Quit();
        }
    }
}
