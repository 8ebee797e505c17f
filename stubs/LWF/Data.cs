// Stand-in for the LWF runtime's data side (LWF.Data, LWF.Format, LWF.UnityRenderer.ResourceCache):
// the animation files are not here, so every file loads as blank data that holds the names asked for
// (and those the project lists for it in Resources/Lwf).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LWF
{
    /// <summary>
    /// A loaded animation file. Its bytes are not decoded: the file is blank, and each movie,
    /// instance or string asked for by name is added to it on first use, so the names asked for
    /// exist. A blank timeline is BlankFrames long at BlankFrameRate frames a second.
    /// </summary>
    public class Data
    {
        /// <summary>Length of a blank movie: the longest frame number the game's code waits for.</summary>
        internal const int BlankFrames = 210;
        internal const int BlankFrameRate = 30;

        readonly List<string> m_strings = new List<string>();
        readonly Dictionary<string, int> m_stringIds = new Dictionary<string, int>();
        readonly List<Format.MovieLinkage> m_linkages = new List<Format.MovieLinkage>();
        string[] m_stringArray;
        Format.MovieLinkage[] m_linkageArray;

        public readonly Dictionary<int, int> movieLinkageNameMap = new Dictionary<int, int>();
        public readonly int frameRate = BlankFrameRate;
        /// <summary>A blank stage has no size.</summary>
        public readonly float width = 0f;
        public readonly float height = 0f;

        internal Data() { }

        public string[] strings { get { return m_stringArray ?? (m_stringArray = m_strings.ToArray()); } }
        public Format.MovieLinkage[] movieLinkages { get { return m_linkageArray ?? (m_linkageArray = m_linkages.ToArray()); } }

        /// <summary>Blank data is always usable.</summary>
        public bool Check() { return true; }

        internal int StringId(string s)
        {
            int id;
            if (m_stringIds.TryGetValue(s, out id)) return id;
            id = m_strings.Count;
            m_strings.Add(s);
            m_stringIds[s] = id;
            m_stringArray = null;
            return id;
        }

        /// <summary>The movie exported under this linkage name, added if it is not there yet.</summary>
        internal Format.MovieLinkage Linkage(string name)
        {
            int stringId = StringId(name);
            foreach (var l in m_linkages) if (l.stringId == stringId) return l;
            var linkage = new Format.MovieLinkage { stringId = stringId, movieId = m_linkages.Count };
            m_linkages.Add(linkage);
            movieLinkageNameMap[linkage.movieId] = stringId;
            m_linkageArray = null;
            return linkage;
        }
    }

    namespace Format
    {
        public class MovieLinkage
        {
            public int stringId;
            public int movieId;
        }

        /// <summary>Format numbers. The option flags are bits; with the blend modes they make one run
        /// of numbers, since the game's MovieClip also picks blend modes by some option names
        /// (add, layer, alpha and lighten).</summary>
        public static class Constant
        {
            public const int FORMAT_TYPE = 0;
            public const int OPTION_USE_SCRIPT = 1;
            public const int OPTION_USE_TEXTUREATLAS = 2;
            public const int BLEND_MODE_ERASE = 3;
            public const int OPTION_COMPRESSED = 4;
            public const int BLEND_MODE_MULTIPLY = 5;
            public const int BLEND_MODE_SCREEN = 6;
            public const int BLEND_MODE_SUBTRACT = 7;
            public const int OPTION_USE_LUASCRIPT = 8;
            public const int BLEND_MODE_DARKEN = 9;
            public const int BLEND_MODE_DIFFERENCE = 10;
            public const int BLEND_MODE_INVERT = 11;
            public const int BLEND_MODE_OVERLAY = 12;
            public const int BLEND_MODE_HARDLIGHT = 13;
        }
    }

    namespace UnityRenderer
    {
        /// <summary>Shared cache of loaded files (one Data per path) and of textures by name.</summary>
        public class ResourceCache
        {
            static ResourceCache s_shared;
            readonly Dictionary<string, Data> m_data = new Dictionary<string, Data>();

            /// <summary>Textures in use, by name. Blank data names no textures, so nothing is added.</summary>
            public readonly Dictionary<string, TextureItem> textureCache = new Dictionary<string, TextureItem>();

            public static ResourceCache SharedInstance()
            {
                return s_shared ?? (s_shared = new ResourceCache());
            }

            /// <summary>Loads a file once per path through the loader (Resources when none is given);
            /// missing or blank bytes give blank data.</summary>
            public Data LoadLWFData(string path, Func<string, byte[]> dataLoader)
            {
                Data data;
                if (m_data.TryGetValue(path ?? string.Empty, out data)) return data;
                // The bytes are fetched as the game asks, but not decoded (see Data).
                if (dataLoader != null) dataLoader(path);
                else Resources.Load<TextAsset>(path);
                data = new Data();
                // The names a file exports, where the project ships them (Resources/Lwf/<file>.json, a
                // JSON array): its blank data holds them from the start, as the real file would.
                var names = Resources.Load<TextAsset>("Lwf/" + System.IO.Path.GetFileName(path ?? string.Empty));
                if (names != null && !string.IsNullOrEmpty(names.text))
                    foreach (var name in System.Text.Json.JsonSerializer.Deserialize<string[]>(names.text)) data.Linkage(name);
                m_data[path ?? string.Empty] = data;
                return data;
            }
        }

        public class TextureItem
        {
            readonly TextureContext m_context;
            internal TextureItem(TextureContext context) { m_context = context; }
            public TextureContext Entity() { return m_context; }
        }

        public class TextureContext
        {
            public Material material;
        }
    }
}
