/*
 * Reads a job's animation set: each named entry under "animations" becomes an AnimationInfo, added
 * in the order the dictionary enumerates them.
 */
using System.Collections.Generic;
using UnityEngine;

using Or.Serialization;

using Brirezo.Core;

namespace Brirezo.Models {
    public class JobAnimation : Model {

        public int jobId { get; private set; }
        public List<AnimationInfo> animations { get { return m_animations; } }

        /// <summary>
        /// C# runs field initializers before the base constructor, so this list exists even if
        /// Initialize is reached from there.
        /// </summary>
        List<AnimationInfo> m_animations = new List<AnimationInfo>();

        public JobAnimation(JsonDictionary raw)
            : base(raw)
        {
        }

        protected override void Initialize(JsonDictionary raw)
        {
            var animations = (JsonDictionary)raw["animations"];
            jobId = (int)raw["job_id"];

            foreach (var animation in animations)
            {
                // The entry's name is written into its own value dictionary under "key" so
                // AnimationInfo can read it, which changes the raw input.
                JsonDictionary value_dictionary = (JsonDictionary)animation.Value;
                value_dictionary.Add("key", new JsonObject(animation.Key));
                m_animations.Add(new AnimationInfo(value_dictionary));
            }
        }
    }

}
