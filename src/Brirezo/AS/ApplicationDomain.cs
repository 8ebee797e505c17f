/*
 * Wraps an asset path and, on the first Contains call, caches the linkage names LWFPlayer reports
 * for that path so later lookups reuse the array; GetDefinition just pairs the path with a name.
 */
using UnityEngine;
using System;
using System.Linq;

namespace Brirezo.AS {
    public class ApplicationDomain {
        public readonly string path;
        public readonly bool unloadable;
        private string[] m_defines;

        public ApplicationDomain(string path, bool unloadable) {
            this.path = path;
            this.unloadable = unloadable;
        }

        public MovieClass GetDefinition(string name) {
            return new MovieClass(path, name);
        }

        public bool Contains(string name) {
            if (m_defines == null) {
                m_defines = Or.UI.LWFPlayer.GetMovieLinkageNames(path);
            }
            return m_defines.Contains(name);
        }
    }
}
