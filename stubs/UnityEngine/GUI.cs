// Stand-in for Unity's immediate-mode GUI (GUI, ColorUtility) and Handheld. OnGUI runs once a
// frame; the controls drawn in it are listed in GUI.drawn, and a control is clicked by its label
// with GUI.Click (the start program does so), so a GUI.Button returns true on the next frame.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class GUI
    {
        static readonly List<string> s_drawing = new List<string>();
        static string s_click;

        /// <summary>The labels of the buttons and toggles drawn in the last frame's OnGUI.</summary>
        public static List<string> drawn { get; private set; } = new List<string>();

        /// <summary>Clicks the control with this label on the next OnGUI.</summary>
        public static void Click(string label) { s_click = label; }

        internal static void EndFrame()
        {
            drawn = new List<string>(s_drawing);
            s_drawing.Clear();
        }

        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static Color color { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;

        static bool Clicked(string text)
        {
            s_drawing.Add(text);
            if (!enabled || s_click == null || s_click != text) return false;
            s_click = null;
            return true;
        }

        public static bool Button(Rect position, string text) { return Clicked(text); }
        public static bool Toggle(Rect position, bool value, string text) { return Clicked(text) ? !value : value; }
        public static void Box(Rect position, string text) { }
        public static void Label(Rect position, string text) { }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
        public static void EndScrollView() { }
    }

    public static class ColorUtility
    {
        /// <summary>Reads "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" or a colour name.</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0, 0, 0, 1);
            if (string.IsNullOrEmpty(htmlString)) return false;
            var s = htmlString.Trim();
            if (!s.StartsWith("#"))
            {
                switch (s.ToLowerInvariant())
                {
                    case "red": color = Color.red; return true;
                    case "cyan": color = Color.cyan; return true;
                    case "blue": color = Color.blue; return true;
                    case "green": color = Color.green; return true;
                    case "yellow": color = Color.yellow; return true;
                    case "white": color = Color.white; return true;
                    case "black": color = Color.black; return true;
                    case "gray": case "grey": color = Color.gray; return true;
                    case "magenta": color = Color.magenta; return true;
                    default: return false;
                }
            }
            s = s.Substring(1);
            if (s.Length == 3 || s.Length == 4)
            {
                var e = "";
                foreach (var ch in s) e += new string(ch, 2);
                s = e;
            }
            uint v;
            if ((s.Length != 6 && s.Length != 8) || !uint.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v)) return false;
            if (s.Length == 6) v = (v << 8) | 0xff;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }

        public static string ToHtmlStringRGB(Color color) { Color32 c = color; return string.Format("{0:X2}{1:X2}{2:X2}", c.r, c.g, c.b); }
        public static string ToHtmlStringRGBA(Color color) { Color32 c = color; return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", c.r, c.g, c.b, c.a); }
    }

    public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }

    /// <summary>The device: a full-screen movie ends at once (there is no screen), and is recorded.</summary>
    public static class Handheld
    {
        public static readonly List<string> playedMovies = new List<string>();
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) { playedMovies.Add(path); return true; }
        public static bool PlayFullScreenMovie(string path) { return PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.Full); }
        public static void Vibrate() { }
    }
}
