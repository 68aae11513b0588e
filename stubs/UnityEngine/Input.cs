// Stand-in for the engine's input, screen and device classes (Input, Touch, KeyCode, Screen, Handheld, Ping,
// AndroidJavaClass/Object) and its field/class attributes.
// The host sets keys, mouse, axes and touches through the public setters; a key or button is "down"
// or "up" for the one frame after it changed: the player loop calls Input.NextFrame() at each frame's end.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public float deltaTime;
        public TouchPhase phase;
        public Touch(int fingerId, Vector2 position, TouchPhase phase)
        { this.fingerId = fingerId; this.position = position; this.phase = phase; deltaTime = 0; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static List<Touch> touchList = new List<Touch>();
        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; }

        // host side
        public static void SetKey(KeyCode k, bool pressed)
        {
            if (pressed && held.Add(k)) down.Add(k);
            else if (!pressed && held.Remove(k)) up.Add(k);
        }
        public static void SetMouseButton(int button, bool pressed) { SetKey(KeyCode.Mouse0 + button, pressed); }
        public static void SetAxis(string name, float value) { axes[name] = value; }
        public static void SetTouches(params Touch[] t) { touchList = new List<Touch>(t ?? new Touch[0]); }
        // end of frame: down/up last one frame; began/moved touches become stationary, ended ones go away
        public static void NextFrame()
        {
            down.Clear(); up.Clear();
            var next = new List<Touch>();
            foreach (var t in touchList)
            {
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) continue;
                var n = t; n.phase = TouchPhase.Stationary; next.Add(n);
            }
            touchList = next;
        }
        static void HostReset()
        {
            held.Clear(); axes.Clear(); touchList.Clear(); NextFrame(); AndroidJavaObject.Answers.Clear();
            mousePosition = Vector3.zero; acceleration = Vector3.zero;
        }

        // script side
        public static bool GetKey(KeyCode k) { return held.Contains(k); }
        public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
        public static bool GetKeyUp(KeyCode k) { return up.Contains(k); }
        public static bool GetMouseButton(int b) { return GetKey(KeyCode.Mouse0 + b); }
        public static bool GetMouseButtonDown(int b) { return GetKeyDown(KeyCode.Mouse0 + b); }
        public static bool GetMouseButtonUp(int b) { return GetKeyUp(KeyCode.Mouse0 + b); }
        public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
        public static int touchCount { get { return touchList.Count; } }
        public static Touch GetTouch(int i) { return touchList[i]; }
    }

    public static class Screen
    {
        public static int width = 800, height = 480;
    }

    public static class Handheld
    {
        public static void Vibrate() { }
    }

    // No network probe here: a ping is done at once, 0 ms.
    public sealed class Ping
    {
        public readonly string ip;
        public Ping(string address) { ip = address; }
        public bool isDone { get { return true; } }
        public int time { get { return 0; } }
    }

    // There is no Android here: calls answer nothing (default value; an empty object where an object is asked for).
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className) { }
        static T None<T>() { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("") : default(T); }
        /// <summary>What the device's side answers to a Call by method name, as the host sets it (e.g. the phone's contact list).</summary>
        public static readonly System.Collections.Generic.Dictionary<string, object> Answers = new System.Collections.Generic.Dictionary<string, object>();
        public T Call<T>(string method, params object[] args) { object a; return Answers.TryGetValue(method, out a) ? (T)a : None<T>(); }
        public T GetStatic<T>(string field) { return None<T>(); }
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type t) { m_Type0 = t; }
    }
}
