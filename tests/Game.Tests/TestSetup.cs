using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Each test starts on a fresh engine: no objects, time 0, its own data folder.</summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string DataFolder;

        protected EngineTest()
        {
            EngineHost.Reset();
            DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            EngineHost.DataFolder = DataFolder;
            EngineHost.ResourcesFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
        }

        /// <summary>A scene object with the given name and script, as a scene would hold it.</summary>
        protected static T Make<T>(string name) where T : Component
        {
            return new GameObject(name).AddComponent<T>();
        }

        protected static bool Logged(string text)
        {
            return EngineHost.Log.Exists(l => l.Contains(text));
        }

        public virtual void Dispose()
        {
            EngineHost.Reset();
            try { Directory.Delete(DataFolder, true); } catch (IOException) { }
        }
    }
}
