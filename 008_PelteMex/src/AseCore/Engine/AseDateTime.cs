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

		[ActionAttr(null, "NewDateTime_DescriptionKey")]
		public static AseDateTime NewDateTime([ActionParam("NewDateTime_year_desc")] double year, [ActionParam("NewDateTime_month_desc")] double month,
			[ActionParam("NewDateTime_day_desc")] double day, [ActionParam("NewDateTime_hour_desc")] double hour,
			[ActionParam("NewDateTime_minute_desc")] double minute, [ActionParam("NewDateTime_second_desc")] double second)
		{
			return new AseDateTime(new DateTime((int)year, (int)month, (int)day, (int)hour, (int)minute, (int)second));
		}

		/// <summary>
		/// Seconds since the computer started, for timing.
		/// </summary>
		[ActionAttr(null, "SystemTic_DescriptionKey")]
		public static double SystemTic()
		{
			return (Environment.TickCount & int.MaxValue) / 1000.0;
		}

		/// <summary>
		/// The date as text in a .NET date format ("dd/MM/yyyy", "dddd", "t", ...).
		/// </summary>
		[ActionAttr(null, "FormatDateTime_DescriptionKey")]
		public static string FormatDateTime([ActionParam("FormatDateTime_date_desc")] AseDateTime dateTime, [ActionParam("FormatDateTime_format_desc")] string format)
		{
			return dateTime._dateTime.ToString(format, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// The date moved on by a number of days (back when negative).
		/// </summary>
		[ActionAttr(null, "AddDays_DescriptionKey")]
		public static AseDateTime AddDays([ActionParam("AddDays_date_desc")] AseDateTime dateTime, [ActionParam("AddDays_days_desc")] double days)
		{
			return new AseDateTime(dateTime._dateTime.AddDays(days));
		}

		public double Year { [ActionAttr(null, "GetYear_DescriptionKey")] get { return _dateTime.Year; } }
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
			return DateTime.TryParse(valStr, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out _dateTime);
		}

		public override bool Save(System.Xml.XmlWriter writer, out string valStr, ref string className)
		{
			valStr = _dateTime.ToString("o", CultureInfo.InvariantCulture);
			return true;
		}

		public override string ToString()
		{
			return _dateTime.ToString(CultureInfo.CurrentCulture);
		}
	}
}
