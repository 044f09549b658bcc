/*
 * Turns date text into a nullable date: null or empty text gives null. Other text is read with the
 * current culture, round-tripped through MM/dd/yyyy, then parsed invariantly as MM-dd-yyyy, which
 * drops any time of day.
 */
using System;
using System.Globalization;

namespace NorroLix
{
    public class FlatDate
    {
        public static DateTime? ConvertToDate(string _str)
        {
            DateTime? _dat = null;
            if (_str != "" && _str != null)
            {
                DateTime _dt = Convert.ToDateTime(_str);
                string x = _dt.ToMyFormatString();

                var a = StringMyDateTimeFormatExtension.ParseMyFormatDateTime(x);
                // Pads month and day to two digits; for example, month 3 and day 7 give "03-07-"
                // followed by the year.
                string res = ((a.Month.ToString().Length == 1) ? "0" + a.Month.ToString() : a.Month.ToString()) + "-"
                    + ((a.Day.ToString().Length == 1) ? "0" + a.Day.ToString() : a.Day.ToString()) + "-"
                    + a.Year.ToString();
                _dat = DateTime.ParseExact(res, "MM-dd-yyyy", CultureInfo.InvariantCulture);
            }
           
            return _dat;
        }
    }
}
