// Stand-in for the engine's Application, Time, Resources, TextAsset, PlayerPrefs and Debug: levels are recorded
// (and their objects replaced), folders come from EngineHost's settings, prefs are kept in a file, logs are collected.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Application
    {
        public static string loadedLevelName = "";
        public static int loadedLevel;
        static readonly List<string> levels = new List<string>();
        internal static int LevelIndex(string name) { if (!levels.Contains(name)) levels.Add(name); return levels.IndexOf(name); }
        static string LevelName(int index) { return index < levels.Count ? levels[index] : "Level" + index; }

        public static void LoadLevel(string name) { EngineHost.LoadLevel(name, null); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { var op = new EngineHost.AdditiveLoad(); EngineHost.LoadLevel(name, op); return op; }

        static string Folder(string path) { Directory.CreateDirectory(path); return path; }
        public static string persistentDataPath { get { return Folder(EngineHost.DataFolder); } }
        public static string dataPath { get { return Folder(EngineHost.DataFolder); } }

        public static void OpenURL(string url) { EngineHost.OpenedURLs.Add(url); Debug.Log("OpenURL " + url); }
        public static void Quit()
        {
            EngineHost.QuitCalled = true;
            foreach (MonoBehaviour b in EngineHost.behaviours.ToArray()) if (!b.destroyed) EngineHost.CallOne(b, "OnApplicationQuit");
        }
    }

    public static class Time
    {
        static float? fixedStep;
        public static float time, deltaTime, timeScale = 1f;
        public static int frameCount;
        public static float fixedDeltaTime { get { return fixedStep ?? EngineHost.FrameTime; } set { fixedStep = value; } }
        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt * timeScale; time += deltaTime;
        }
        internal static void Reset() { time = deltaTime = 0; timeScale = 1f; frameCount = 0; fixedStep = null; }
    }

    public class TextAsset : Object
    {
        public byte[] bytes = new byte[0];
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly string[] exts = { ".txt", ".xml", ".sql", ".bytes", ".json", "" };
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        // A file under ResourcesFolder is a TextAsset, a registered prefab is itself; else a blank stand-in of the type.
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            Object found;
            if (type.IsAssignableFrom(typeof(TextAsset)))
                foreach (string ext in exts)
                {
                    string file = Path.Combine(EngineHost.ResourcesFolder, path + ext);
                    if (File.Exists(file)) return new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file) };
                }
            string key = path + "|" + (type == typeof(Object) ? typeof(GameObject) : type).FullName;
            if (!EngineHost.prefabs.TryGetValue(path, out found) && !EngineHost.prefabs.TryGetValue(key, out found))
            {
                string name = path.Substring(path.LastIndexOf('/') + 1);
                if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                {
                    var go = new GameObject(name, true);
                    if (typeof(Component).IsAssignableFrom(type) && type != typeof(Transform)) go.AddComponentRaw(type);
                    found = go;
                }
                else found = Blank(type, name);
                if (found != null) EngineHost.prefabs[key] = found;
            }
            if (found is GameObject && typeof(Component).IsAssignableFrom(type)) return ((GameObject)found).GetComponent(type);
            return type.IsInstanceOfType(found) ? found : null;
        }
        static Object Blank(Type type, string name)
        {
            if (type.IsAbstract) return null;
            var ctor = type.GetConstructors().OrderBy(c => c.GetParameters().Length).FirstOrDefault();
            if (ctor == null) return null;
            var o = (Object)ctor.Invoke(ctor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray());
            o.name = name;
            return o;
        }
        public static Object[] FindObjectsOfTypeAll(Type type) { return EngineHost.FindAll(type, true); }
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, int> cache;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
        static Dictionary<string, int> Prefs
        {
            get
            {
                if (cache != null) return cache;
                cache = new Dictionary<string, int>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length == 3 && p[1] == "i") cache[Uri.UnescapeDataString(p[0])] = int.Parse(Uri.UnescapeDataString(p[2]));
                    }
                return cache;
            }
        }
        public static void SetInt(string key, int value)
        {
            Prefs[key] = value;
            File.WriteAllLines(FilePath, Prefs.Select(kv => Uri.EscapeDataString(kv.Key) + "\ti\t" + kv.Value).ToArray());
        }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { int v; return Prefs.TryGetValue(key, out v) ? v : defaultValue; }
    }

    public static class Debug
    {
        static void Write(string line)
        {
            lock (EngineHost.Log) EngineHost.Log.Add(line);
            Console.WriteLine(line);
        }
        public static void Log(object message) { Write(Convert.ToString(message)); }
        public static void LogWarning(object message) { Write("Warning: " + message); }
        public static void LogError(object message) { Write("Error: " + message); }
        public static void LogException(Exception exception) { Write("Exception: " + exception); }
    }
}
