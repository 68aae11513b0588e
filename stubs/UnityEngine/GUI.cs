// Stand-in for the engine's immediate-mode GUI (GUI, GUILayout) and the GUIText/GUITexture
// elements. Nothing is drawn: each control of an OnGUI pass adds a text line, EngineHost.LastGui holds the
// lines of the last pass; a button answers true once after the host pressed its label (EngineHost.Press),
// a text field gives what the host typed for the label laid out before it (EngineHost.Type).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GUILayoutOption { }

    public static class GUI
    {
        static readonly List<string> lines = new List<string>();
        static string lastLabel = "";
        static int indent;

        // called by the player loop around the OnGUI pass
        internal static void BeginFrame() { lines.Clear(); lastLabel = ""; indent = 0; }
        internal static void EndFrame() { EngineHost.LastGui = string.Join("\n", lines.ToArray()); }
        static void HostReset() { BeginFrame(); }

        internal static void Add(string line) { lines.Add(new string(' ', indent * 2) + line); }
        internal static void Indent(int d) { indent = Math.Max(0, indent + d); }
        internal static void DoLabel(string text) { lastLabel = text ?? ""; Add("Label: " + lastLabel); }
        internal static bool DoButton(string text)
        {
            string t = (text ?? "").Trim();
            Add("[Button] " + t);
            int i = EngineHost.Pressed.FindIndex(p => p.Trim() == t);
            if (i < 0) return false;
            EngineHost.Pressed.RemoveAt(i);
            return true;
        }
        // the host's text for the label laid out last before the field (the label starts with the host's label)
        internal static string DoField(string value)
        {
            string label = lastLabel.Trim(), key = null;
            foreach (string k in EngineHost.Typed.Keys) if (label.StartsWith(k.Trim(), StringComparison.Ordinal)) { key = k; break; }
            if (key != null) { value = EngineHost.Typed[key]; EngineHost.Typed.Remove(key); }
            Add("[TextField " + label.TrimEnd(':', ' ') + "] " + value);
            lastLabel = "";
            return value;
        }

        public static void Box(Rect r, string text) { Add("[Box] " + text); }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float w) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float h) { return new GUILayoutOption(); }

        public static void Label(string text, params GUILayoutOption[] o) { GUI.DoLabel(text); }
        public static bool Button(string text, params GUILayoutOption[] o) { return GUI.DoButton(text); }
        public static string TextField(string text, params GUILayoutOption[] o) { return GUI.DoField(text); }
        public static void BeginArea(Rect r) { GUI.Indent(1); }
        public static void EndArea() { GUI.Indent(-1); }
        public static void BeginHorizontal(params GUILayoutOption[] o) { }
        public static void EndHorizontal() { }
        public static Vector2 BeginScrollView(Vector2 pos, params GUILayoutOption[] o) { GUI.Indent(1); return pos; }
        public static void EndScrollView() { GUI.Indent(-1); }
    }

    public class GUIElement : Behaviour
    {
        // hit when the point lies in the element placed by the object's position (viewport units) and scale (screen fractions)
        public bool HitTest(Vector3 screenPosition)
        {
            Vector3 p = transform.position, s = transform.localScale;
            var r = new Rect(p.x * Screen.width - s.x * Screen.width / 2, p.y * Screen.height - s.y * Screen.height / 2, s.x * Screen.width, s.y * Screen.height);
            return enabled && r.Contains(screenPosition);
        }
    }

    public class GUIText : GUIElement
    {
        public string text = "";
        public Material material = new Material("Font");
    }

    public class GUITexture : GUIElement
    {
        public Texture texture;
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    }
}
