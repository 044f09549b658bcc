/*
 * Parses text strictly as MM/dd/yyyy under the current culture, reversing ToMyFormatString and
 * throwing FormatException otherwise.
 */
using System;
using System.Globalization;

namespace NorroLix
{
    public static class StringMyDateTimeFormatExtension
    {
        public static DateTime ParseMyFormatDateTime(this string s)
        {
            var _cul = CultureInfo.CurrentCulture;
            return DateTime.ParseExact(s, "MM/dd/yyyy", _cul);
        }
    }
}
