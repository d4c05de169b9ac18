/*
 * Turns a DateTime into a short Chinese relative-time label for data binding, one way only. The
 * constructor fills a table of upper bounds in seconds, each with a text builder, and Convert
 * measures how long ago the value was in UTC and uses the first bound the age falls under.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace miNotes
{
    public class Converter_RelativeDateTime : IValueConverter
    {
        const int Minute = 60;
        const int Hour = Minute * 60;
        const int Day = Hour * 24;
        const int Year = Day * 365;

        /// <summary>
        /// Keys are exclusive upper limits in seconds, added in ascending order; the long.MaxValue
        /// entry catches every age the smaller keys miss.
        /// </summary>
        readonly Dictionary<long, Func<TimeSpan, string>> thresholds;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed DateTime; anything else makes this cast throw.
            DateTime dt = (DateTime)value;
            var difference = DateTime.UtcNow - dt.ToUniversalTime();
            // First walks the entries in enumeration order: for 90 seconds, keys 2 and 60 fail and
            // 120 matches, giving the one-minute text. A future time gives a negative span, which
            // falls under the 2-second key.
            return thresholds.First(t => difference.TotalSeconds < t.Key).Value(difference);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public Converter_RelativeDateTime()
        {
            thresholds = new Dictionary<long, Func<TimeSpan, string>>();
            thresholds.Add(2, t => "1 秒前        ");
            thresholds.Add(Minute, t => string.Format("{0} 秒前         ", (int)t.TotalSeconds));
            thresholds.Add(2*Minute, t => "1 分钟前       ");
            thresholds.Add(Hour, t => string.Format("{0} 分钟前        ", (int)t.TotalMinutes));
            thresholds.Add(2*Hour, t => "1 小时前      ");
            thresholds.Add(Day, t => string.Format("{0} 小时前      ", (int)t.TotalHours));
            thresholds.Add(Day * 2, t => "昨天       ");
            thresholds.Add(Day * 30, t => string.Format("{0} 天前      ", (int)t.TotalDays));
            thresholds.Add(Day * 30 * 2, t => "上个月       ");
            // The cast applies before the division, so 100 days gives 100 / 30 = 3 months.
            thresholds.Add(Year, t => string.Format("{0} 个月前       ", (int)t.TotalDays / 30));
            thresholds.Add(Year * 2, t => "去年       ");
            thresholds.Add(long.MaxValue, t => string.Format("{0} 年前       ", (int)t.TotalDays / 365));
        }
    }
}
