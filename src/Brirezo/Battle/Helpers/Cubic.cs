/*
 * Cubic easing functions, where t is elapsed time, b is the start value, c is the change and d is
 * the duration. The Vector3 overloads apply the float version to each axis.
 */
using UnityEngine;


namespace Brirezo.Battle.Helpers
{
    public class Cubic
    {
        public Cubic()
        {
        }

        public static float EaseIn(float t, float b, float c, float d)
        {
            // t becomes t/d before it is cubed; t = 1, d = 2, c = 8, b = 0 gives 8 × 0.125 = 1.
            return c * (t /= d) * t * t + b;
        }

        public static float EaseOut(float t, float b, float c, float d)
        {
            // t is shifted to t/d − 1, so t = 0 gives b and t = d gives b + c.
            return c * ((t = t / d - 1) * t * t + 1) + b;
        }

        public static float EaseInOut(float t, float b, float c, float d)
        {
            // t is scaled against half the duration; at t = d/2 the second branch gives c/2 × (−1
            // + 2) + b = b + c/2.
            if ((t /= d / 2) < 1)
            {
                return c / 2 * t * t * t + b;
            }
            return c / 2 * ((t -= 2) * t * t + 2) + b;
        }

        /// <summary>
        /// tarPos is passed as the change c, so at t = d the result is pos + tarPos.
        /// </summary>
        public static Vector3 EaseIn(Vector3 pos, Vector3 tarPos, float t, float d)
        {
            var x = EaseIn(t, pos.x, tarPos.x, d);
            var y = EaseIn(t, pos.y, tarPos.y, d);
            var z = EaseIn(t, pos.z, tarPos.z, d);

            return new Vector3(x, y, z);
        }

        public static Vector3 EaseOut(Vector3 pos, Vector3 tarPos, float t, float d)
        {
            var x = EaseOut(t, pos.x, tarPos.x, d);
            var y = EaseOut(t, pos.y, tarPos.y, d);
            var z = EaseOut(t, pos.z, tarPos.z, d);

            return new Vector3(x, y, z);
        }
        
        public static Vector3 EaseInOut(Vector3 pos, Vector3 tarPos, float t, float d)
        {
            var x = EaseInOut(t, pos.x, tarPos.x, d);
            var y = EaseInOut(t, pos.y, tarPos.y, d);
            var z = EaseInOut(t, pos.z, tarPos.z, d);

            return new Vector3(x, y, z);
        }
    }
}
