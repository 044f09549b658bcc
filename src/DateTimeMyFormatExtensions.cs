/*
 * Formats a DateTime as MM/dd/yyyy, with '/' replaced by the current culture's date separator.
 */
using System;

namespace NorroLix
{
    public static class DateTimeMyFormatExtensions
    {
        public static string ToMyFormatString(this DateTime dt)
        {
            return dt.ToString("MM/dd/yyyy");
        }
    }
}
