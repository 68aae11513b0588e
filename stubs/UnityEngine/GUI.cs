// Stand-in for the engine's immediate-mode GUI (GUI, GUILayout) and the GUIText/GUITexture
// elements. Nothing is drawn: each control of an OnGUI pass adds a text line, EngineHost.LastGui holds the
// lines of the last pass; a button answers true once after the host pressed its label (EngineHost.Press),
// a text field gives what the host typed for the label laid out before it (EngineHost.Type).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        public readonly string kind; public readonly float value;
        internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
    }

    public static class GUI
    {
        static readonly List<string> lines = new List<string>();
        static string lastLabel = "";
        static int indent;
        public static Color color = Color.white, backgroundColor = Color.white;
        public static bool enabled = true, changed;
        public static int depth;

        // called by the player loop around the OnGUI pass
        public static void BeginFrame() { lines.Clear(); lastLabel = ""; indent = 0; changed = false; }
        public static void EndFrame() { EngineHost.LastGui = string.Join("\n", lines.ToArray()); }
        static void HostReset() { BeginFrame(); color = backgroundColor = Color.white; enabled = true; depth = 0; }

        internal static void Add(string line) { lines.Add(new string(' ', indent * 2) + line); }
        internal static void Indent(int d) { indent = Math.Max(0, indent + d); }
        internal static void DoLabel(string text) { lastLabel = text ?? ""; Add("Label: " + lastLabel); }
        internal static bool DoButton(string kind, string text)
        {
            string t = (text ?? "").Trim();
            Add("[" + kind + "] " + t);
            int i = EngineHost.Pressed.FindIndex(p => p.Trim() == t);
            if (i < 0 || !enabled) return false;
            EngineHost.Pressed.RemoveAt(i); changed = true;
            return true;
        }
        // the host's text for the label laid out last before the field (the label starts with the host's label)
        internal static string DoField(string kind, string value)
        {
            string label = lastLabel.Trim(), key = null;
            foreach (string k in EngineHost.Typed.Keys) if (label.StartsWith(k.Trim(), StringComparison.Ordinal)) { key = k; break; }
            if (key != null && enabled) { value = EngineHost.Typed[key]; EngineHost.Typed.Remove(key); changed = true; }
            Add("[" + kind + " " + label.TrimEnd(':', ' ') + "] " + value);
            lastLabel = "";
            return value;
        }

        public static void Label(Rect r, string text) { DoLabel(text); }
        public static void Box(Rect r, string text) { Add("[Box] " + text); }
        public static bool Button(Rect r, string text) { return DoButton("Button", text); }
        public static string TextField(Rect r, string text) { return DoField("TextField", text); }
        public static void DrawTexture(Rect r, Texture t) { Add("[Texture] " + (t != null ? t.name : "")); }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float w) { return new GUILayoutOption("Width", w); }
        public static GUILayoutOption Height(float h) { return new GUILayoutOption("Height", h); }

        public static void Label(string text, params GUILayoutOption[] o) { GUI.DoLabel(text); }
        public static void Box(string text, params GUILayoutOption[] o) { GUI.Add("[Box] " + text); }
        public static bool Button(string text, params GUILayoutOption[] o) { return GUI.DoButton("Button", text); }
        public static string TextField(string text, params GUILayoutOption[] o) { return GUI.DoField("TextField", text); }
        public static string TextArea(string text, params GUILayoutOption[] o) { return GUI.DoField("TextArea", text); }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] o) { return GUI.DoButton("Toggle " + (value ? "x" : " "), text) ? !value : value; }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void BeginArea(Rect r) { GUI.Indent(1); }
        public static void EndArea() { GUI.Indent(-1); }
        public static void BeginHorizontal(params GUILayoutOption[] o) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] o) { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 pos, params GUILayoutOption[] o) { GUI.Indent(1); return pos; }
        public static void EndScrollView() { GUI.Indent(-1); }
    }

    public class GUIElement : Behaviour
    {
        // screen rectangle of an element placed by the object's position (viewport units) and scale (screen fractions)
        internal Rect ScreenRect(Rect inset)
        {
            Vector3 p = transform.position, s = transform.localScale;
            float w = s.x * Screen.width + inset.width, h = s.y * Screen.height + inset.height;
            return new Rect(p.x * Screen.width - s.x * Screen.width / 2 + inset.x, p.y * Screen.height - s.y * Screen.height / 2 + inset.y, w, h);
        }
        public virtual Rect GetScreenRect() { return ScreenRect(new Rect()); }
        public bool HitTest(Vector3 screenPosition) { return enabled && GetScreenRect().Contains(screenPosition); }
    }

    public class GUIText : GUIElement
    {
        public string text = "";
        public Material material = new Material("Font");
        public int fontSize;
        public Vector2 pixelOffset;
    }

    public class GUITexture : GUIElement
    {
        public Texture texture;
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset;
        public override Rect GetScreenRect() { return ScreenRect(pixelInset); }
    }
}
