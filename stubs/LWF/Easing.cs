// Stand-in for the LWF runtime's tween easing (TweenLWF.Tween.Easing.Cubic, namespace LWF.MiniTween):
// the cubic curves the game's move commands use.
using LWF.MiniTween;

namespace TweenLWF.Tween.Easing
{
    public static class Cubic
    {
        public static float In(float t) { return Curves.CubicIn(t); }
        public static float Out(float t) { return Curves.CubicOut(t); }
        public static float InOut(float t) { return Curves.CubicInOut(t); }
    }
}

namespace LWF.MiniTween
{
    /// <summary>Easing curves over 0..1.</summary>
    internal static class Curves
    {
        internal static float CubicIn(float t) { return t * t * t; }

        internal static float CubicOut(float t)
        {
            float u = t - 1f;
            return u * u * u + 1f;
        }

        internal static float CubicInOut(float t)
        {
            if (t < 0.5f) return 4f * t * t * t;
            float u = 2f * t - 2f;
            return 0.5f * u * u * u + 1f;
        }
    }
}
