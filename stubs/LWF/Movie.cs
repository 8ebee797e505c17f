// Stand-in for the LWF runtime's movie clips (LWF.Movie, LWF.Button, LWF.ColorTransform): a blank
// timeline whose playhead moves with time and raises the events the game listens for; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LWF
{
    /// <summary>
    /// A movie clip on a blank timeline of totalFrames frames (1 for the root). It starts playing at
    /// frame 1 and stops on its last frame (it is still playing on the tick that reaches it). Every
    /// label asked for marks frame 1; the current label is the one last gone to. An attached movie
    /// raises the user events (those registered on its LWF or on it) on its second frame: a blank
    /// movie shows nothing, so the effect an event marks the end of is over as soon as it plays.
    /// Events: "load" on attach, "postLoad" on the first tick, "enterFrame" and "update" on every
    /// tick, "render" on every render, "unload" when detached or destroyed.
    /// </summary>
    public class Movie
    {
        static readonly string[] s_builtIn = { "load", "postLoad", "enterFrame", "update", "render", "unload" };

        readonly LWF m_lwf;
        readonly bool m_carriesEvents;
        readonly List<Movie> m_attached = new List<Movie>();
        readonly List<Movie> m_instances = new List<Movie>();
        readonly Dictionary<string, List<KeyValuePair<int, Action<Movie>>>> m_handlers = new Dictionary<string, List<KeyValuePair<int, Action<Movie>>>>();
        int m_nextHandlerId = 1;
        string m_label;
        bool m_started;
        bool m_destroyed;

        public readonly string name;
        public readonly string linkageName;
        public Movie parent { get; private set; }
        public int currentFrame { get; private set; }
        public readonly int totalFrames;
        public bool playing { get; private set; }
        public bool visible { get; private set; }
        public float alpha { get; set; }
        public int blendMode { get; set; }
        public float x { get; private set; }
        public float y { get; private set; }
        public float scaleX { get; private set; }
        public float scaleY { get; private set; }
        public ColorTransform colorTransform { get; private set; }

        internal Movie(LWF lwf, Movie parent, string name, string linkageName, int totalFrames, bool carriesEvents)
        {
            m_lwf = lwf;
            this.parent = parent;
            this.name = name;
            this.linkageName = linkageName;
            this.totalFrames = totalFrames;
            m_carriesEvents = carriesEvents;
            currentFrame = 1;
            playing = true;
            visible = true;
            alpha = 1f;
            scaleX = scaleY = 1f;
            colorTransform = new ColorTransform(1f, 1f, 1f, 1f, 0f, 0f, 0f, 0f);
            if (name != null) lwf.data.StringId(name);
        }

        public LWF lwf { get { return m_lwf; } }

        // ---- Playhead ------------------------------------------------------------------------

        public Movie Play() { playing = true; return this; }
        public Movie Stop() { playing = false; return this; }

        public Movie GotoAndPlay(int frame) { GotoFrame(frame, null); playing = true; return this; }
        public Movie GotoAndPlay(string label) { GotoFrame(1, label); playing = true; return this; }
        public Movie GotoAndStop(int frame) { GotoFrame(frame, null); playing = false; return this; }
        public Movie GotoAndStop(string label) { GotoFrame(1, label); playing = false; return this; }

        /// <summary>The label last gone to while the playhead is in its run; null when none.</summary>
        public string GetCurrentLabel() { return m_label; }

        void GotoFrame(int frame, string label)
        {
            currentFrame = Math.Max(1, Math.Min(frame, totalFrames));
            m_label = label;
            if (label != null) m_lwf.data.StringId(label);
        }

        /// <summary>One frame of time: parents go before the movies they hold.</summary>
        internal void Tick()
        {
            if (m_destroyed) return;
            if (!m_started)
            {
                m_started = true;
                Dispatch("postLoad");
            }
            else if (playing)
            {
                if (currentFrame < totalFrames)
                {
                    currentFrame++;
                    if (m_carriesEvents && currentFrame == EventFrame(totalFrames)) RaiseUserEvents();
                }
                else playing = false;
            }
            Dispatch("enterFrame");
            if (m_destroyed) return;
            Dispatch("update");
            foreach (var m in Children().ToList()) m.Tick();
        }

        internal void Render()
        {
            if (m_destroyed) return;
            Dispatch("render");
            foreach (var m in Children().ToList()) m.Render();
        }

        /// <summary>The frame that holds the user events of a blank timeline: the first the playhead
        /// moves to (the one after the start).</summary>
        internal static int EventFrame(int frames) { return Math.Min(2, frames); }

        void RaiseUserEvents()
        {
            foreach (var name in m_handlers.Keys.Where(k => !s_builtIn.Contains(k)).ToList()) Dispatch(name);
            m_lwf.RaiseEvents(this);
        }

        IEnumerable<Movie> Children() { return m_attached.Concat(m_instances); }

        // ---- Display -------------------------------------------------------------------------

        public Movie SetVisible(bool value) { visible = value; return this; }
        public Movie SetAlpha(float value) { alpha = value; return this; }
        public Movie Move(float dx, float dy) { x += dx; y += dy; return this; }
        public Movie MoveTo(float toX, float toY) { x = toX; y = toY; return this; }
        public Movie ScaleTo(float toX, float toY) { scaleX = toX; scaleY = toY; return this; }
        public Movie SetColorTransform(ColorTransform value) { colorTransform = value; return this; }

        // ---- Attached movies and instances ---------------------------------------------------

        /// <summary>
        /// Attaches a new movie of the linkage under attachName, replacing a movie attached under
        /// that name. attachDepth places it in the stacking order (-1: on top); with reorder false a
        /// movie already at that depth is detached. The load handler runs at once. Returns null for
        /// an empty linkage name.
        /// </summary>
        public Movie AttachMovie(string linkageName, string attachName, int attachDepth = -1, bool reorder = false,
            Action<Movie> load = null, Action<Movie> postLoad = null, Action<Movie> unload = null,
            Action<Movie> enterFrame = null, Action<Movie> update = null, Action<Movie> render = null)
        {
            if (string.IsNullOrEmpty(linkageName) || m_destroyed) return null;
            m_lwf.data.Linkage(linkageName);
            if (attachName == null) attachName = linkageName;
            var old = m_attached.FirstOrDefault(m => m.name == attachName);
            if (old != null) DetachMovie(old);
            var movie = new Movie(m_lwf, this, attachName, linkageName, Data.BlankFrames, true);
            if (attachDepth < 0 || attachDepth >= m_attached.Count) m_attached.Add(movie);
            else
            {
                if (!reorder) DetachMovie(m_attached[attachDepth]);
                m_attached.Insert(Math.Min(attachDepth, m_attached.Count), movie);
            }
            if (postLoad != null) movie.AddEventHandler("postLoad", postLoad);
            if (unload != null) movie.AddEventHandler("unload", unload);
            if (enterFrame != null) movie.AddEventHandler("enterFrame", enterFrame);
            if (update != null) movie.AddEventHandler("update", update);
            if (render != null) movie.AddEventHandler("render", render);
            if (load != null) load(movie);
            return movie;
        }

        public void DetachMovie(Movie movie)
        {
            if (movie == null || !m_attached.Remove(movie)) return;
            movie.Destroy();
        }

        /// <summary>The movie attached under this name; the data is blank, so a name asked for
        /// that is not attached yet is attached now.</summary>
        public Movie GetAttachedMovie(string attachName)
        {
            return m_attached.FirstOrDefault(m => m.name == attachName) ?? AttachMovie(attachName, attachName);
        }

        /// <summary>The movie instance of this name here (or, with recursive, anywhere below); the
        /// data is blank, so one that is not found is placed here as a new instance.</summary>
        public Movie SearchMovieInstance(string instanceName, bool recursive = true)
        {
            if (string.IsNullOrEmpty(instanceName) || m_destroyed) return null;
            return Find(instanceName, recursive) ?? AddInstance(instanceName);
        }

        internal Movie Find(string instanceName, bool recursive)
        {
            var found = Children().FirstOrDefault(m => m.name == instanceName);
            if (found != null || !recursive) return found;
            foreach (var m in Children())
                if ((found = m.Find(instanceName, true)) != null) return found;
            return null;
        }

        Movie AddInstance(string instanceName)
        {
            var movie = new Movie(m_lwf, this, instanceName, null, Data.BlankFrames, false);
            m_instances.Add(movie);
            return movie;
        }

        /// <summary>Takes this movie off its parent.</summary>
        public void RemoveMovieClip()
        {
            if (parent != null && parent.m_attached.Contains(this)) parent.DetachMovie(this);
            else if (parent != null && parent.m_instances.Remove(this)) Destroy();
        }

        internal void Destroy()
        {
            if (m_destroyed) return;
            foreach (var m in Children().ToList()) m.Destroy();
            Dispatch("unload");
            m_destroyed = true;
            playing = false;
            parent = null;
        }

        // ---- Events --------------------------------------------------------------------------

        /// <summary>Adds a handler and returns its id for RemoveEventHandler.</summary>
        public int AddEventHandler(string eventName, Action<Movie> handler)
        {
            List<KeyValuePair<int, Action<Movie>>> list;
            if (!m_handlers.TryGetValue(eventName, out list)) m_handlers[eventName] = list = new List<KeyValuePair<int, Action<Movie>>>();
            int id = m_nextHandlerId++;
            list.Add(new KeyValuePair<int, Action<Movie>>(id, handler));
            return id;
        }

        public void RemoveEventHandler(string eventName, int id)
        {
            List<KeyValuePair<int, Action<Movie>>> list;
            if (m_handlers.TryGetValue(eventName, out list)) list.RemoveAll(p => p.Key == id);
        }

        public void ClearEventHandler(string eventName)
        {
            List<KeyValuePair<int, Action<Movie>>> list;
            if (!m_handlers.TryGetValue(eventName, out list)) return;
            list.Clear();
            m_handlers.Remove(eventName);
        }

        void Dispatch(string eventName)
        {
            List<KeyValuePair<int, Action<Movie>>> list;
            if (!m_handlers.TryGetValue(eventName, out list)) return;
            foreach (var p in list.ToList())
                if (list.Contains(p)) p.Value(this);
        }
    }

    /// <summary>A button instance; its handlers run on the LWF's ticks and renders and on the
    /// pointer events its LWFObject receives (the whole object is the hit area).</summary>
    public class Button
    {
        readonly Dictionary<string, List<Action<Button>>> m_handlers = new Dictionary<string, List<Action<Button>>>();
        bool m_started;

        public readonly LWF lwf;
        public readonly string name;

        internal Button(LWF lwf, string name) { this.lwf = lwf; this.name = name; }

        internal void Add(string eventName, Action<Button> handler)
        {
            if (handler == null) return;
            List<Action<Button>> list;
            if (!m_handlers.TryGetValue(eventName, out list)) m_handlers[eventName] = list = new List<Action<Button>>();
            list.Add(handler);
        }

        internal void Dispatch(string eventName)
        {
            List<Action<Button>> list;
            if (m_handlers.TryGetValue(eventName, out list))
                foreach (var h in list.ToList()) h(this);
        }

        internal void Tick()
        {
            if (!m_started) { m_started = true; Dispatch("load"); }
            Dispatch("enterFrame");
            Dispatch("update");
        }
    }

    /// <summary>A colour change: multiply by (r, g, b, a), then add (r, g, b, a).</summary>
    public class ColorTransform
    {
        public readonly Color multi;
        public readonly Color add;

        public ColorTransform(float multiRed, float multiGreen, float multiBlue, float multiAlpha,
            float addRed, float addGreen, float addBlue, float addAlpha)
        {
            multi = new Color(multiRed, multiGreen, multiBlue, multiAlpha);
            add = new Color(addRed, addGreen, addBlue, addAlpha);
        }
    }
}
