/*
 * A mutable RGBA holder, opaque white by default, with implicit conversions that copy the
 * components to and from Color. Converting a null reference to Color throws
 * NullReferenceException.
 */
using UnityEngine;

namespace Brirezo.Types
{
	public class NullableColor
	{
		public float r = 1F;
		public float g = 1F;
		public float b = 1F;
		public float a = 1F;

        public NullableColor()
        {

        }

        public NullableColor(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

		public static implicit operator Color(NullableColor target)
		{
			return new Color (target.r, target.g, target.b, target.a);
		}

		public static implicit operator NullableColor (Color target)
		{
			return new NullableColor (target.r, target.g, target.b, target.a);
		}
	}
}
