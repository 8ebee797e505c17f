/*
 * Applies a colour matrix of 20 floats to opaque white. The floats are four rows of five, and each
 * row's fifth value is an offset. Every input channel is 1, so each output channel is the sum of
 * its row; a red row of 0.5, 0, 0, 0, 0.1 gives 0.6. The array needs at least 20 elements.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Brirezo.Battle.Helpers
{
    public class Helper
    {
        public static Color GetFilteredColor(float[] matrix)
        {
            var color = Color.white;

            var r = color.r * matrix[0] + color.g * matrix[1] + color.b * matrix[2] + color.a * matrix[3] + matrix[4];
            var g = color.r * matrix[5] + color.g * matrix[6] + color.b * matrix[7] + color.a * matrix[8] + matrix[9];
            var b = color.r * matrix[10] + color.g * matrix[11] + color.b * matrix[12] + color.a * matrix[13] + matrix[14];
            var a = color.r * matrix[15] + color.g * matrix[16] + color.b * matrix[17] + color.a * matrix[18] + matrix[19];

            return new Color(r, g, b, a);
        }
    }
}
