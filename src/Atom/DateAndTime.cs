using System;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using System.Globalization;
using PelteMex.Core;
using PelteMex.AseActionCommon;

namespace PelteMex.Atom
{
	/// <summary>
	/// Class containing actions to retrieve various parts of the time and date.
	/// </summary>
    public static class DateAndTime 
	{
        /// <summary>
        /// Created lazily by Resources, on first use.
        /// </summary>
        private static ResourceManager _resMgr;

        /// <summary>
        /// Returns the current date (current culture) (e.g. "5/9/2005")
        /// </summary>
        public static string Date
        {
            // "d" is the culture's short date pattern, so the order of day and month follows the
            // user's locale.
            get { return (DateTime.Now.ToString("d", System.Globalization.CultureInfo.CurrentCulture)); }
        }

		/// <summary>
		/// Returns the day of the week (e.g. "Saturday").
		/// </summary>
		public static string Day
		{
			get { return DayString(DateTime.Now.DayOfWeek); }
		}

        /// <summary>
        /// Returns the day of the week for a given DayOfWeek
        /// </summary>
        /// <param name="dow">A System.DayOfWeek form.</param>
        /// <returns>The name of the day of the week (e.g. "Saturday")</returns>
        public static string DayString(DayOfWeek dow)
        {
            // The English enum name is used as the resource key, and the culture supplies the
            // translation.
            return Resources.GetString(dow.ToString(), CultureInfo.CurrentCulture);
        }

		/// <summary>
		/// Returns the String representing the current month (e.g. "May").
		/// </summary>
		public static string Month
		{
            get { return MonthString(DateTime.Now.Month); }
		}

		/// <summary>
		/// Returns the name of the month for a month number from 1 to 12 (e.g. "May" for 5), or null if out of range.
		/// </summary>
        public static string MonthString(int num)
        {
            if (num < 1 || num > 12)
                return null;

            // English names act only as resource keys; the displayed text comes from the resource
            // file.
            string[] monthNames = {
                                      "January", "February", "March", "April", "May", "June", "July", 
                                      "August", "September", "October", "November", "December"};
            // Converts the 1-based month to an array index, so 5 maps to index 4, "May".
            num--;
            return Resources.GetString(monthNames[num], CultureInfo.CurrentCulture); 
        }

		/// <summary>
		/// Returns the current month as a number (e. g. 1 for January)
		/// </summary>
		public static int MonthNumber
		{
            get { return DateTime.Now.Month; }
		}

		/// <summary>
		/// Returns the numeric day of the month for current date (e.g. "9").
		/// </summary>
		public static int DayOfMonth
		{
			get { return DateTime.Now.Day; }
		}

		/// <summary>
		/// Returns the current year (e.g. "2005").
		/// </summary>
		public static int Year
		{
			get { return DateTime.Now.Year; }
		}

		/// <summary>
		/// Returns the current hour in 24-hour clock format (e.g. "13").
		/// </summary>
		public static int Hour
		{
			get { return DateTime.Now.Hour; }
		}

		/// <summary>
		/// Returns the current minute (e.g. "30").
		/// </summary>
		public static int Minute
		{
			get { return DateTime.Now.Minute; }
		}

		/// <summary>
		/// Returns the second (e.g. "15").
		/// </summary>
		public static int Second
		{
			get { return DateTime.Now.Second; }
		}


        private static ResourceManager Resources
        {
            get
            {
                if (_resMgr == null)
                    _resMgr = new ResourceManager("PelteMex.AtlasCore.Atom.Res", typeof(PelteMex.AtlasCore.Atom.Res).Assembly);
                return _resMgr;
            }
        }
    }
}
