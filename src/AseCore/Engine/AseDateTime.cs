/*
 * Holds a date and time for scripts. Its parts are exposed as doubles, the script's number type,
 * and Now and SystemTic give the current time and a tick-based timer. Save writes the round-trip
 * "o" form, which Load reads back with its Kind kept. ToString uses the current culture instead
 * and is not the saved form.
 */
using System;
using System.Globalization;
using System.Xml.XPath;
using PelteMex.AseActionCommon;

namespace PelteMex.AseCore.Engine
{
	/// <summary>
	/// A date and time. Saved in the round-trip ("o") format.
	/// </summary>
	[ActionAttr(null, "DateTime_this_DescriptionKey", ActionCategory.DateTime)]
	public class AseDateTime : AseType
	{
		public DateTime _dateTime;

		public AseDateTime()
		{
			// A new value without an argument holds the time it was made.
			_dateTime = DateTime.Now;
		}

		public AseDateTime(DateTime dateTime)
		{
			_dateTime = dateTime;
		}

		[ActionAttr(null, "Now_DescriptionKey")]
		public static AseDateTime Now()
		{
			return new AseDateTime(DateTime.Now);
		}

		/// <summary>
		/// Seconds since the computer started, for timing.
		/// </summary>
		[ActionAttr(null, "SystemTic_DescriptionKey")]
		public static double SystemTic()
		{
			// TickCount turns negative once it passes int.MaxValue milliseconds; the mask then
			// drops the value back to 0 rather than below it. 1500 ticks give 1.5 seconds.
			return (Environment.TickCount & int.MaxValue) / 1000.0;
		}

		public double Month { [ActionAttr(null, "GetMonth_DescriptionKey")] get { return _dateTime.Month; } }
		public double Day { [ActionAttr(null, "GetDay_DescriptionKey")] get { return _dateTime.Day; } }
		public double Hour { [ActionAttr(null, "GetHour_DescriptionKey")] get { return _dateTime.Hour; } }
		public double Minute { [ActionAttr(null, "GetMinute_DescriptionKey")] get { return _dateTime.Minute; } }
		public double Second { [ActionAttr(null, "GetSecond_DescriptionKey")] get { return _dateTime.Second; } }

		/// <summary>
		/// 1 for Sunday to 7 for Saturday.
		/// </summary>
		public double DayOfWeek { [ActionAttr(null, "GetDayOfWeek_DescriptionKey")] get { return (int)_dateTime.DayOfWeek + 1; } }

		public override AseType Clone() { return new AseDateTime(_dateTime); }

		public override bool Load(XPathNavigator node, string valStr)
		{
			// On a failed parse TryParse still writes DateTime.MinValue into _dateTime, and false
			// is returned.
			return DateTime.TryParse(valStr, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out _dateTime);
		}

		public override bool Save(System.Xml.XmlWriter writer, out string valStr, ref string className)
		{
			// "o" keeps fractions of a second and the Kind or offset, so Load gives back the same
			// value.
			valStr = _dateTime.ToString("o", CultureInfo.InvariantCulture);
			return true;
		}

		public override string ToString()
		{
			// Depends on the current culture, so the text can differ from one machine to another.
			return _dateTime.ToString(CultureInfo.CurrentCulture);
		}
	}
}
