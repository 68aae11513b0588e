// Stand-in for the game's servers: starts the web server (WebServer) and the room server (RoomServer) on
// the ports of ServerSettings.txt, and the ad server (AdServer) on the port of AdData.txt.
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
            RoomServer.Start(int.Parse(settings["room.port"]));
            Console.WriteLine("room server on 127.0.0.1:" + settings["room.port"]);
            AdServer.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AdData.txt"));
            Console.WriteLine("Enter stops the servers.");
            if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
            WebServer.Stop();
            RoomServer.Stop();
            AdServer.Stop();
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
