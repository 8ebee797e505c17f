// Stand-in for the LWF runtime's player object (LWF.LWF, LWF.LWFRendererType): runs the movie tree
// of one loaded file on time given by its LWFObject and holds the file-wide event handlers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace LWF
{
    public enum LWFRendererType
    {
        CombinedMeshRenderer,
        DrawMeshRenderer,
        UIVertexRenderer
    }

    /// <summary>
    /// One loaded file: a root movie (a one-frame stage that holds the attached movies), a frame
    /// rate and the user-event handlers. Exec moves the movies one frame each time a frame's worth
    /// of time has gone by, never more than one frame a call.
    /// </summary>
    public class LWF
    {
        readonly Dictionary<string, List<Action<Movie, Button>>> m_events = new Dictionary<string, List<Action<Movie, Button>>>();
        readonly List<Button> m_buttons = new List<Button>();
        float m_time;
        bool m_destroyed;

        public readonly Data data;
        public readonly Movie _root;
        public int frameRate { get; private set; }

        internal LWF(Data data)
        {
            this.data = data;
            frameRate = data.frameRate;
            _root = new Movie(this, null, "_root", null, 1, false);
        }

        public Movie rootMovie { get { return _root; } }
        public float width { get { return data.width; } }
        public float height { get { return data.height; } }

        /// <summary>The movie instance of this name anywhere in the tree (made if missing: see Movie).</summary>
        public Movie this[string instanceName] { get { return SearchMovieInstance(instanceName); } }

        public void SetFrameRate(int rate)
        {
            if (rate > 0) frameRate = rate;
        }

        internal void Exec(float tick)
        {
            if (m_destroyed) return;
            float frame = 1f / frameRate;
            m_time += tick;
            if (m_time < frame) return;
            m_time = Math.Min(m_time - frame, frame);
            _root.Tick();
            foreach (var b in m_buttons.ToList()) b.Tick();
        }

        internal void Render()
        {
            if (m_destroyed) return;
            _root.Render();
            foreach (var b in m_buttons.ToList()) b.Dispatch("render");
        }

        internal void Destroy()
        {
            if (m_destroyed) return;
            _root.Destroy();
            foreach (var b in m_buttons) b.Dispatch("unload");
            m_destroyed = true;
        }

        // ---- Lookups -------------------------------------------------------------------------

        public Movie SearchMovieInstance(string instanceName)
        {
            return _root.SearchMovieInstance(instanceName, true);
        }

        public int GetStringId(string s)
        {
            return s == null ? -1 : data.StringId(s);
        }

        /// <summary>The instance named by this string id; null for an id not in the string table.</summary>
        public object GetInstance(int stringId)
        {
            var strings = data.strings;
            return stringId < 0 || stringId >= strings.Length ? null : SearchMovieInstance(strings[stringId]);
        }

        /// <summary>The frame an event sits on: in a blank timeline every event is on the second
        /// frame (see Movie).</summary>
        public int GetEventFrame(string eventName)
        {
            data.StringId(eventName);
            return Movie.EventFrame(Data.BlankFrames);
        }

        // ---- Events --------------------------------------------------------------------------

        /// <summary>Sets the only handler of a user event (see Movie for when user events fire).</summary>
        public void SetEventHandler(string eventName, Action<Movie, Button> handler)
        {
            m_events[eventName] = new List<Action<Movie, Button>> { handler };
        }

        public void ClearEventHandler(string eventName)
        {
            m_events.Remove(eventName);
        }

        /// <summary>Runs the handlers registered when the event frame was reached; a handler
        /// cleared or replaced by an earlier one does not run.</summary>
        internal void RaiseEvents(Movie movie)
        {
            var due = m_events.SelectMany(p => p.Value.Select(h => new { name = p.Key, list = p.Value, h })).ToList();
            foreach (var d in due)
            {
                List<Action<Movie, Button>> list;
                if (m_events.TryGetValue(d.name, out list) && list == d.list) d.h(movie, null);
            }
        }

        /// <summary>
        /// Adds handlers to the button instance of this name (made if missing). load runs on the
        /// first tick, enterFrame and update on every tick, render on every render, unload when the
        /// file goes; press, release, rollOver and rollOut follow the pointer over the LWFObject.
        /// No keys reach an LWF here, so keyPress never runs.
        /// </summary>
        public void AddButtonEventHandler(string instanceName,
            Action<Button> load = null, Action<Button> unload = null, Action<Button> enterFrame = null,
            Action<Button> update = null, Action<Button> render = null, Action<Button> press = null,
            Action<Button> release = null, Action<Button> rollOver = null, Action<Button> rollOut = null,
            Action<Button, int> keyPress = null)
        {
            var button = m_buttons.FirstOrDefault(b => b.name == instanceName);
            if (button == null)
            {
                data.StringId(instanceName);
                m_buttons.Add(button = new Button(this, instanceName));
            }
            button.Add("load", load);
            button.Add("unload", unload);
            button.Add("enterFrame", enterFrame);
            button.Add("update", update);
            button.Add("render", render);
            button.Add("press", press);
            button.Add("release", release);
            button.Add("rollOver", rollOver);
            button.Add("rollOut", rollOut);
        }

        internal void Pointer(string eventName)
        {
            if (m_destroyed) return;
            foreach (var b in m_buttons.ToList()) b.Dispatch(eventName);
        }
    }
}
