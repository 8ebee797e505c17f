using UnityEngine;

namespace Brirezo.Components.UI
{
	public class ColorMatrix {
		///<summary>
		/// identity matrix
		/// </summary>
		public static Matrix4x4 normal {
			get {
				return Matrix4x4.identity;
			}
		}

		///<summary>
		/// grayscale matrix
		/// </summary>
		public static Matrix4x4 grayscale {
			get {
				return Grayscale(1f);
			}
		}
		
		/// <summary>
		/// ex) Grayscale(2f) -- black ==> white
		/// </summary>
		/// <returns>The scale.</returns>
		/// <param name="brightness">Brightness.</param>
		public static Matrix4x4 Grayscale(float brightness) {
			Matrix4x4 matrix = Matrix4x4.identity;
			// Each output RGB channel becomes the average of the inputs times brightness;
			// brightness 1 maps (1,0,0) to (0.33,0.33,0.33).
			matrix.m00 = matrix.m01 = matrix.m02 
							= matrix.m10 = matrix.m11 = matrix.m12 
							= matrix.m20 = matrix.m21 = matrix.m22 
							= brightness / 3.0f;
			return matrix;
		}
		
		/// <summary>
		///	Platform Independent Color Matrix Preset 
		///	</summary>
		///	<param name="preset">Preset.</param>
		public static Matrix4x4 Preset(ColorMatrixPreset preset) {
			switch (preset) {
			case ColorMatrixPreset.Normal:
				return normal;
				
			case ColorMatrixPreset.Grayscale:
				return grayscale;
				
			default:
				// Any preset other than Normal and Grayscale throws.
				throw new UnityException("Unknown color matrix preset:" + preset);
			}
		}
	}
}
