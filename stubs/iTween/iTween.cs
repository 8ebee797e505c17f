// Stand-in for the iTween tweening library: each call adds an iTween component to the tweened
// GameObject that moves its values over frames by Time.deltaTime, eases and loops them, sends the
// "onupdate"/"oncomplete" messages by name and then destroys itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeOutQuad, easeOutCubic, easeOutQuart, easeOutQuint, easeOutExpo, easeOutBack }
    public enum LoopType { none, loop, pingPong }

    enum Kind { Value, Absolute, MoveBy, RotateAdd, Shake }

    // One tweened number: a colour's alpha, a position/scale/rotation axis, or the ValueTo value.
    sealed class Channel
    {
        public string key;
        public Func<float> get;
        public Action<float> set;
        public bool angle;
        public float from, to;
        public bool hasFrom;
    }

    Kind m_kind;
    Hashtable m_args;
    readonly List<Channel> m_channels = new List<Channel>();
    Vector3 m_amount;              // MoveBy, RotateAdd, Shake
    bool m_local;
    Vector3 m_origin;              // Shake
    float m_time, m_wait, m_elapsed, m_applied;
    EaseType m_ease;
    LoopType m_loop;
    bool m_ready, m_running, m_stopped, m_back;

    // ---- Static calls ------------------------------------------------------------------------

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        var a = Args(args);
        var tw = Add(target, a, Kind.Value);
        var name = a["onupdate"] as string;
        var receiver = a["onupdatetarget"] as GameObject ?? target;
        // Only numeric from and to values are read, unlike iTween's ValueTo, which also tweens
        // Vector2, Vector3, Color and Rect values.
        tw.m_channels.Add(new Channel
        {
            key = name == null ? null : "value:" + name + "@" + receiver.GetInstanceID(),
            from = Num(a["from"]), to = Num(a["to"]), hasFrom = true,
        });
        Launch(tw, false);
    }

    /// <summary>
    /// ColorTo and ColorFrom tween only alpha, read from the alpha or a arguments, and ignore
    /// color, r, g and b, unlike iTween, which tweens every colour channel.
    /// </summary>
    public static void ColorTo(GameObject target, Hashtable args) { Fade(target, args, false); }
    public static void ColorFrom(GameObject target, Hashtable args) { Fade(target, args, true); }
    public static void FadeTo(GameObject target, Hashtable args) { Fade(target, args, false); }
    public static void FadeTo(GameObject target, float alpha, float time) { Fade(target, Hash("alpha", alpha, "time", time), false); }
    public static void FadeFrom(GameObject target, Hashtable args) { Fade(target, args, true); }

    public static void MoveTo(GameObject target, Hashtable args) { Move(target, args, false); }
    public static void MoveFrom(GameObject target, Hashtable args) { Move(target, args, true); }

    public static void MoveBy(GameObject target, Hashtable args)
    {
        var a = Args(args);
        var tw = Add(target, a, Kind.MoveBy);
        tw.m_amount = Axes(a, Vector3.zero, out _);
        Launch(tw, false);
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("x", scale.x, "y", scale.y, "z", scale.z, "time", time)); }
    public static void ScaleTo(GameObject target, Hashtable args)
    {
        var a = Args(args);
        var tw = Add(target, a, Kind.Absolute);
        var t = target.transform;
        tw.AddAxes(a, "scale", i => t.localScale[i], (i, v) => { var s = t.localScale; s[i] = v; t.localScale = s; }, false);
        Launch(tw, false);
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        var a = Args(args);
        var tw = Add(target, a, Kind.Absolute);
        var t = target.transform;
        if (tw.m_local) tw.AddAxes(a, "rotation", i => t.localEulerAngles[i], (i, v) => { var e = t.localEulerAngles; e[i] = v; t.localEulerAngles = e; }, true);
        else tw.AddAxes(a, "rotation", i => t.eulerAngles[i], (i, v) => { var e = t.eulerAngles; e[i] = v; t.eulerAngles = e; }, true);
        Launch(tw, false);
    }

    public static void RotateAdd(GameObject target, Hashtable args)
    {
        var a = Args(args);
        var tw = Add(target, a, Kind.RotateAdd);
        tw.m_amount = Axes(a, Vector3.zero, out _);
        Launch(tw, false);
    }

    public static void ShakePosition(GameObject target, Vector3 amount, float time) { ShakePosition(target, Hash("x", amount.x, "y", amount.y, "z", amount.z, "time", time)); }
    public static void ShakePosition(GameObject target, Hashtable args)
    {
        var a = Args(args);
        var tw = Add(target, a, Kind.Shake);
        tw.m_amount = Axes(a, Vector3.zero, out _);
        tw.m_channels.Add(new Channel { key = "shake" });
        Launch(tw, false);
    }

    /// <summary>Stops every tween on the object where it stands; their oncomplete is not sent.</summary>
    public static void Stop(GameObject target)
    {
        foreach (var tw in target.GetComponents<iTween>()) tw.Kill();
    }

    // ---- Building a tween ----------------------------------------------------------------------

    static Hashtable Args(Hashtable args) { return new Hashtable(args, StringComparer.OrdinalIgnoreCase); }

    static iTween Add(GameObject target, Hashtable a, Kind kind)
    {
        var tw = target.AddComponent<iTween>();
        tw.m_kind = kind;
        tw.m_args = a;
        // The duration comes only from time, and a speed argument is not read, unlike iTween,
        // which derives the duration from speed when it is given.
        tw.m_time = a.Contains("time") ? Num(a["time"]) : 1f;
        tw.m_wait = a.Contains("delay") ? Num(a["delay"]) : 0f;
        tw.m_ease = Parse(a["easetype"], EaseType.easeOutExpo);
        tw.m_loop = Parse(a["looptype"], LoopType.none);
        tw.m_local = a.Contains("islocal") && (bool)a["islocal"];
        return tw;
    }

    // A new tween replaces the older ones on the object that drive any of the same values. A From
    // tween puts its values at their start at once; a To tween takes its start when it begins.
    static void Launch(iTween tw, bool from)
    {
        var keys = new HashSet<string>(tw.m_channels.Select(c => c.key).Where(k => k != null));
        foreach (var other in tw.gameObject.GetComponents<iTween>())
            if (other != tw && !other.m_stopped && other.m_channels.Any(c => keys.Contains(c.key))) other.Kill();
        if (!from) { tw.m_ready = true; return; }
        foreach (var c in tw.m_channels)
        {
            float given = c.to;
            c.to = c.get();
            c.from = c.angle ? c.to + Mathf.DeltaAngle(c.to, given) : given;
            c.hasFrom = true;
            c.set(c.from);
        }
        tw.m_ready = true;
    }

    static void Fade(GameObject target, Hashtable args, bool from)
    {
        var a = Args(args);
        var tw = Add(target, a, Kind.Absolute);
        object alpha = a.Contains("alpha") ? a["alpha"] : a["a"];
        if (alpha != null)
        {
            float to = Num(alpha);
            foreach (var g in target.GetComponentsInChildren<Graphic>(true))
                tw.m_channels.Add(new Channel { key = "alpha:" + g.GetInstanceID(), to = to, get = () => g.color.a, set = v => { var c = g.color; c.a = v; g.color = c; } });
            foreach (var s in target.GetComponentsInChildren<SpriteRenderer>(true))
                tw.m_channels.Add(new Channel { key = "alpha:" + s.GetInstanceID(), to = to, get = () => s.color.a, set = v => { var c = s.color; c.a = v; s.color = c; } });
        }
        Launch(tw, from);
    }

    static void Move(GameObject target, Hashtable args, bool from)
    {
        var a = Args(args);
        var tw = Add(target, a, Kind.Absolute);
        var t = target.transform;
        if (tw.m_local) tw.AddAxes(a, "position", i => t.localPosition[i], (i, v) => { var p = t.localPosition; p[i] = v; t.localPosition = p; }, false);
        else tw.AddAxes(a, "position", i => t.position[i], (i, v) => { var p = t.position; p[i] = v; t.position = p; }, false);
        Launch(tw, from);
    }

    // One channel for each axis given, as "x"/"y"/"z" or in the Vector3 under vectorKey.
    void AddAxes(Hashtable a, string vectorKey, Func<int, float> get, Action<int, float> set, bool angle)
    {
        bool[] given;
        // Only a Vector3 is taken under the vector key, so a Transform given as the position or
        // rotation target is ignored, unlike iTween, which accepts either.
        var v = Axes(a, a[vectorKey] is Vector3 w ? w : Vector3.zero, out given);
        if (a[vectorKey] is Vector3) given = new[] { true, true, true };
        for (int i = 0; i < 3; i++)
        {
            if (!given[i]) continue;
            int axis = i;
            m_channels.Add(new Channel { key = vectorKey + ":" + axis, to = v[axis], angle = angle, get = () => get(axis), set = x => set(axis, x) });
        }
    }

    static Vector3 Axes(Hashtable a, Vector3 v, out bool[] given)
    {
        given = new bool[3];
        string[] names = { "x", "y", "z" };
        for (int i = 0; i < 3; i++)
            if (a.Contains(names[i])) { v[i] = Num(a[names[i]]); given[i] = true; }
        return v;
    }

    static float Num(object o) { return o == null ? 0f : Convert.ToSingle(o, CultureInfo.InvariantCulture); }

    static T Parse<T>(object o, T fallback) where T : struct
    {
        if (o is T t) return t;
        T parsed;
        return o is string s && Enum.TryParse(s, true, out parsed) ? parsed : fallback;
    }

    // ---- Running -------------------------------------------------------------------------------

    void Update()
    {
        if (!m_ready) { Destroy(this); return; }  // a copy made by Instantiate carries no tween
        if (m_stopped) return;
        // Scaled time is always used: the ignoretimescale argument is never read, unlike iTween,
        // which honours it.
        float dt = Time.deltaTime;
        if (!m_running)
        {
            m_wait -= dt;
            if (m_wait > 0f) return;
            dt = -m_wait;
            Begin();
        }
        m_elapsed += dt;
        if (m_elapsed < m_time) { Apply(m_elapsed / m_time); return; }
        Apply(1f);
        if (m_stopped) return;  // an onupdate receiver stopped it
        if (m_loop == LoopType.none) { Finish(); return; }
        m_elapsed = m_time > 0f ? m_elapsed % m_time : 0f;
        if (m_loop == LoopType.pingPong) m_back = !m_back;
        else m_applied = 0f;
    }

    void Begin()
    {
        // No onstart message is sent when the delay ends, unlike iTween, which sends onstart when
        // a tween begins.
        m_running = true;
        foreach (var c in m_channels)
        {
            if (c.hasFrom || c.get == null) continue;
            c.from = c.get();
            if (c.angle) c.to = c.from + Mathf.DeltaAngle(c.from, c.to);
        }
        if (m_kind == Kind.Shake) m_origin = transform.position;
    }

    void Apply(float t)
    {
        float f = m_back ? 1f - t : t;
        float e = Ease(m_ease, f);
        switch (m_kind)
        {
            case Kind.Absolute:
                foreach (var c in m_channels) c.set(Mathf.LerpUnclamped(c.from, c.to, e));
                break;
            case Kind.Value:
                var value = Mathf.LerpUnclamped(m_channels[0].from, m_channels[0].to, e);
                Send("onupdate", "onupdatetarget", value);
                break;
            case Kind.MoveBy:
                transform.Translate(m_amount * (e - m_applied), Space.Self);
                m_applied = e;
                break;
            case Kind.RotateAdd:
                transform.Rotate(m_amount * (e - m_applied), m_local ? Space.Self : Space.World);
                m_applied = e;
                break;
            case Kind.Shake:
                if (t >= 1f) { transform.position = m_origin; break; }
                float left = 1f - t;
                transform.position = m_origin + new Vector3(
                    UnityEngine.Random.Range(-m_amount.x, m_amount.x) * left,
                    UnityEngine.Random.Range(-m_amount.y, m_amount.y) * left,
                    UnityEngine.Random.Range(-m_amount.z, m_amount.z) * left);
                break;
        }
    }

    void Finish()
    {
        Kill();
        Send("oncomplete", "oncompletetarget", m_args["oncompleteparams"]);
    }

    void Kill()
    {
        m_stopped = true;
        Destroy(this);
    }

    // Sends the named message to the target object (the tweened one by default). A number goes
    // to the receiver as the number type its method takes (float, double, int...).
    void Send(string nameKey, string targetKey, object value)
    {
        var name = m_args[nameKey] as string;
        if (name == null) return;
        var target = m_args[targetKey] as GameObject ?? gameObject;
        if (target == null) return;
        if (value is float f) value = AsReceiverNumber(target, name, f);
        target.SendMessage(name, value, SendMessageOptions.DontRequireReceiver);
    }

    static readonly Dictionary<string, Type> s_numberParams = new Dictionary<string, Type>();

    static object AsReceiverNumber(GameObject target, string name, float value)
    {
        foreach (var mb in target.GetComponents<MonoBehaviour>())
        {
            var type = NumberParam(mb.GetType(), name);
            if (type != null) return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
        return value;
    }

    // The number type that the class's one-argument method of that name takes, or null.
    static Type NumberParam(Type cls, string name)
    {
        var key = cls.AssemblyQualifiedName + ":" + name;
        Type found;
        if (s_numberParams.TryGetValue(key, out found)) return found;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (var t = cls; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var m in t.GetMethods(flags))
            {
                if (m.Name != name || m.GetParameters().Length != 1) continue;
                var p = m.GetParameters()[0].ParameterType;
                if (p.IsPrimitive && p != typeof(bool) && p != typeof(char)) { found = p; break; }
            }
        s_numberParams[key] = found;
        return found;
    }

    static float Ease(EaseType ease, float t)
    {
        float u = 1f - t;
        switch (ease)
        {
            case EaseType.linear: return t;
            case EaseType.easeOutQuad: return 1f - u * u;
            case EaseType.easeOutCubic: return 1f - u * u * u;
            case EaseType.easeOutQuart: return 1f - u * u * u * u;
            case EaseType.easeOutQuint: return 1f - u * u * u * u * u;
            case EaseType.easeOutBack:
                const float s = 1.70158f;
                return 1f - u * u * ((s + 1f) * u - s);
            default: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
        }
    }
}
