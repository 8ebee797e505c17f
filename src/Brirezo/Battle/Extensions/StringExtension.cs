/*
 * Title-cases a string with the current culture's rules, so the output can change with the
 * culture.
 */
using System.Globalization;

namespace Brirezo.Battle.Extensions
{
    public static class StringExtension
    {
        public static string ToTitleCase(this string self)
        {
            TextInfo info = CultureInfo.CurrentCulture.TextInfo;
            return info.ToTitleCase(self);
        }
    }
}
