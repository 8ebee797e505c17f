/*
 * Holds a unit's frame as centre x, y plus width and height. A null dictionary keeps the defaults
 * (180, 200, 360, 270); otherwise all four keys are required.
 */
using Or.Serialization;
using Brirezo.Core;

namespace Brirezo.Models {
    public class Proportion : Model {
        const long DEFAULT_CENTER_X = 180;
        const long DEFAULT_CENTER_Y = 200;
        const long DEFAULT_WIDTH = 360;
        const long DEFAULT_HEIGHT = 270;

        public long x = DEFAULT_CENTER_X;
        public long y = DEFAULT_CENTER_Y;
        public long width = DEFAULT_WIDTH;
        public long height = DEFAULT_HEIGHT;

        public Proportion(JsonDictionary raw) : base(raw) {}

        protected override void Initialize(JsonDictionary raw) {
            if (raw == null) return;
            x = (long)raw["x"];
            y = (long)raw["y"];
            width = (long)raw["width"];
            height = (long)raw["height"];
        }
    }
}
