/*
 * Reads and sets the Windows system clock through kernel32. It converts between local DateTime
 * values and the UTC SYSTEMTIME layout those calls use, and raises Win32Exception with the last
 * error on failure.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;


namespace PelteMex.AppManager
{
public static class SystemDateTimeHelper
{
  /// <summary>
  /// Field order and short widths follow SYSTEMTIME, where day of week comes before day. Reordering
  /// them breaks marshalling.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  internal struct SystemDateTime
  {
    internal short Year;
    internal short Month;
    internal short DayOfWeek;
    internal short Day;
    internal short Hour;
    internal short Minute;
    internal short Second;
    internal short Milliseconds;

    internal SystemDateTime(DateTime datetime)
    {
      // Converted to UTC first because SetSystemTime takes UTC.
      datetime = datetime.ToUniversalTime();
      Year = (short)datetime.Year;
      Month = (short)datetime.Month;
      Day = (short)datetime.Day;
      DayOfWeek = (short)datetime.DayOfWeek;
      Hour = (short)datetime.Hour;
      Minute = (short)datetime.Minute;
      Second = (short)datetime.Second;
      Milliseconds = (short)datetime.Millisecond;
    }

    internal DateTime GetDateTime()
    {
      // The new value has Unspecified kind, which ToLocalTime treats as UTC, so the result is
      // local time.
      DateTime datetime = new DateTime(Year, Month, Day, Hour, Minute, Second, Milliseconds);
      datetime = datetime.ToLocalTime();
      return datetime;
    }

  };

  [DllImport("kernel32", SetLastError = true)]
  static extern bool GetSystemTime(
  out SystemDateTimeHelper.SystemDateTime systemTime
  );

  [DllImport("kernel32", SetLastError = true)]
  static extern bool SetSystemTime(
  ref SystemDateTimeHelper.SystemDateTime systemTime
  );

  public static DateTime GetSystemDateTime()
  {
    SystemDateTime datetime;
    if (GetSystemTime(out datetime))
    {
      return datetime.GetDateTime();
    }
    else
    {
      throw new Win32Exception(Marshal.GetLastWin32Error());
    }
  }

  public static void SetSystemDateTime(DateTime newDateandTime)
  {
    SystemDateTime datetime = new SystemDateTime(newDateandTime);

    if (!SetSystemTime(ref datetime))
    {
      throw new Win32Exception(Marshal.GetLastWin32Error());
    }
  }
}
}
