/*
 * Runs one game script without the editor, under a typed command loop. Main loads Assembly-CSharp,
 * finds the named MonoBehaviour, prepares the SharedData object the game screens look for (except
 * for ServerClientTest2) and attaches the script. A background thread queues standard input lines.
 * The main loop takes at most one command per pass, and only once no "run" frames remain and any
 * "wait" deadline has passed; it then steps EngineHost one frame. It stops on "quit", at end of
 * input or when EngineHost.QuitCalled is set, then resets the engine.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: does the engine's part. Loads the scripts' assembly, creates the start object and runs the
/// player loop in real time, taking typed commands from standard input between frames.
/// </summary>
public static class Host
{
    const string Help = "commands: press <label> | type <label>=<text> | send <object path> <method> [text arg] | " +
                        "wait <seconds> | run <frames> | gui | level | quit";

    public static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.WriteLine("usage: Host <Script>   (e.g. Host ServerClientTest2, Host KCollectionMain)\n" + Help);
            // Exit code 2 marks bad usage; an unknown or non-MonoBehaviour script also returns it.
            return 2;
        }
        Assembly scripts = Assembly.Load("Assembly-CSharp");
        Type script = scripts.GetType(args[0]);
        if (script == null || !typeof(MonoBehaviour).IsAssignableFrom(script))
        {
            Console.WriteLine("no script named " + args[0]);
            return 2;
        }
        // ServerClientTest2 gets no shared objects, and its object takes the script's own name.
        bool testScreen = script.Name == "ServerClientTest2";
        if (!testScreen)
        {
            // The objects every screen of the game finds, and the web server's address that the login
            // screen (not among these scripts) leaves in the shared data.
            GameObject shared = new GameObject("SharedData");
            shared.AddComponent<SharedData>().setData("Domain",
                SMServer.Instance().getServerIP("www") + ":" + SMServer.Instance().getServerPORT("www"));
            shared.AddComponent<kRacingDB>();
            // SharedData stays alive across level loads, as later screens read it.
            UnityEngine.Object.DontDestroyOnLoad(shared);
        }
        // Game scripts are put on "Main", the object the screens such as WSpeedGameMain live on.
        new GameObject(testScreen ? script.Name : "Main").AddComponent(script);

        BlockingCollection<string> commands = new BlockingCollection<string>();
        // As a background thread it cannot keep the process alive while blocked in ReadLine;
        // CompleteAdding at end of input lets the loop see IsCompleted and stop.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        float resumeAt = 0f;
        int frameBudget = 0;
        while (true)
        {
            if (frameBudget == 0 && Time.time >= resumeAt)
            {
                string line;
                if (commands.TryTake(out line))
                {
                    if (!Run(line.Trim(), ref resumeAt, ref frameBudget)) break;
                }
                else if (commands.IsCompleted || EngineHost.QuitCalled) break;
            }
            EngineHost.Frame();
            // Budgeted frames run back to back; otherwise each frame waits one FrameTime, so waits
            // follow real time.
            if (frameBudget > 0) frameBudget--;
            else Thread.Sleep((int)(EngineHost.FrameTime * 1000));
        }
        EngineHost.Reset();
        return 0;
    }

    static bool Run(string line, ref float resumeAt, ref int frameBudget)
    {
        if (line.Length == 0 || line.StartsWith("#")) return true;
        // Only the first space splits, so the text after the command keeps its spaces.
        string[] parts = line.Split(new[] { ' ' }, 2);
        string rest = parts.Length > 1 ? parts[1] : "";
        switch (parts[0])
        {
            case "press": EngineHost.Press(rest); break;
            case "type":
                int eq = rest.IndexOf('=');
                if (eq < 0) { Console.WriteLine("type <label>=<text>"); break; }
                EngineHost.Type(rest.Substring(0, eq), rest.Substring(eq + 1));
                break;
            case "send":
                // "send Main CalldGameStartCounter" gives two parts and a call with no argument; a
                // third part is passed whole as one string.
                string[] s = rest.Split(new[] { ' ' }, 3);
                GameObject target = s.Length > 1 ? GameObject.Find(s[0]) : null;
                if (target == null) { Console.WriteLine("no object " + s[0]); break; }
                if (s.Length > 2) target.SendMessage(s[1], s[2]);
                else target.SendMessage(s[1]);
                break;
            case "wait": resumeAt = Time.time + float.Parse(rest); break;
            case "run": frameBudget = int.Parse(rest); break;
            case "gui": Console.WriteLine(EngineHost.LastGui); break;
            case "level": Console.WriteLine("level: " + Application.loadedLevelName); break;
            case "quit": return false;
            default: Console.WriteLine(Help); break;
        }
        return true;
    }
}
