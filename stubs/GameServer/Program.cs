// Stand-in for the game's servers: starts the web server (WebServer) and, when this program holds one,
// the room server (a static GameServer.RoomServer.Start(int port)), on the ports of ServerSettings.txt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string file = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerSettings.txt");
            Dictionary<string, string> settings = ReadSettings(file);
            WebServer.Start(int.Parse(settings["www.port"]));
            Console.WriteLine("web server on http://127.0.0.1:" + settings["www.port"] + "/app/");
            Type room = typeof(Program).Assembly.GetType("GameServer.RoomServer");
            if (room != null)
            {
                room.GetMethod("Start", new[] { typeof(int) }).Invoke(null, new object[] { int.Parse(settings["room.port"]) });
                Console.WriteLine("room server on 127.0.0.1:" + settings["room.port"]);
            }
            Console.WriteLine("Enter stops the servers.");
            if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
            WebServer.Stop();
            return 0;
        }

        // "key=value" lines; '#' starts a comment line.
        public static Dictionary<string, string> ReadSettings(string file)
        {
            var settings = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(file))
            {
                int eq = line.IndexOf('=');
                if (eq > 0 && !line.StartsWith("#")) settings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return settings;
        }
    }
}
