/*
 * Converts points, sizes, rectangles, paddings, colours, fonts, date-times, string lists, page
 * sizes, units, numbers, booleans and enums to delimited text and back. The two dispatchers,
 * ToString(object, Type) and Parse(string, Type, object), compare the requested Type against the
 * cached static Type fields and route the value to the matching typed overload. Each reader splits
 * the text, requires a fixed number of parts, parses them with the current culture and catches any
 * failure so that it can return the caller's default. The Type fields are assigned once when the
 * class loads and are only read after that.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.Core
{
    /// <summary>
    /// Converts settings values to and from text. Multi-part values are separated by ';' and string
    /// lists by ','. Readers return the default on malformed input instead of throwing.
    /// </summary>
    public class TextConverter
    {
        /// <summary>
        /// Both dispatchers compare against these fields with ==, so only the exact type matches.
        /// Any other type falls through to the final return, except for enum types.
        /// </summary>
        private static Type T_Point = typeof(Point);
        private static Type T_PointF = typeof(PointF);
        private static Type T_Size = typeof(Size);
        private static Type T_SizeF = typeof(SizeF);
        private static Type T_Rectangle = typeof(Rectangle);
        private static Type T_RectangleF = typeof(RectangleF);
        private static Type T_Color = typeof(Color);
        private static Type T_Font = typeof(Font);
        private static Type T_DateTime = typeof(System.DateTime);
        private static Type T_StringList = typeof(List<string>);
        private static Type T_Bool = typeof(bool);
        private static Type T_Int = typeof(int);
        private static Type T_Float = typeof(float);
        private static Type T_Double = typeof(double);
        /// <summary>
        /// A concrete enum's Type never equals typeof(Enum) itself, which is why both dispatchers
        /// also test IsSubclassOf against this field.
        /// </summary>
        private static Type T_Enum = typeof(Enum);
        private static Type T_PageSize = typeof(PageSize);
        private static Type T_Unit = typeof(Unit);


        /// <summary>
        /// Inserts a space before each capital letter, collapses double spaces and trims, so
        /// "MyFontSize" becomes "My Font Size". Null or empty input gives null.
        /// </summary>
        public static string DeCamelCase(string camelCasedString)
        {
            // Empty input also gives null rather than the empty string, so callers must handle
            // null either way.
            if (String.IsNullOrEmpty(camelCasedString))
                return null;

            // Each capital gets its own space, so consecutive capitals are split apart: "PDFFile"
            // becomes "P D F File". The leading space added before a first capital is removed by
            // Trim.
            return System.Text.RegularExpressions.Regex.Replace(
                camelCasedString,
                @"([A-Z])",
                @" $1", System.Text.RegularExpressions.RegexOptions.Compiled).Replace("  ", " ").Trim();
        }

        /// <summary>
        /// Replaces each '&amp;' with "&amp;amp;" and leaves all other characters unchanged. Null
        /// or empty input gives null.
        /// </summary>
        public static String HtmpAmpersand(String str)
        {
            if (String.IsNullOrEmpty(str))
                return null;
            // Every ampersand is replaced, including those that already begin an entity, so "&lt;"
            // becomes "&amp;lt;". The replacement text contains no '$', so it is inserted
            // literally.
            return System.Text.RegularExpressions.Regex.Replace(
                str,
                "(\x26)",
                "&amp;", System.Text.RegularExpressions.RegexOptions.Compiled);
        }

        #region To String
        /// <summary>
        /// Numbers are written with the current culture, and the readers parse with it too. Text
        /// written under one decimal separator may not read back under another. The ';' separator
        /// keeps a decimal comma from splitting a value.
        /// </summary>
        public static string ToString(Point val)
        {
            return (val.X.ToString() + ";" + val.Y.ToString());
        }
        public static string ToString(PointF val)
        {
            // Under a culture with a dot separator, a PointF of (1.5, 2) is written as "1.5;2",
            // and PointF(string) reads it back.
            return (val.X.ToString() + ";" + val.Y.ToString());
        }
        public static string ToString(Size val)
        {
            return (val.Width.ToString() + ";" + val.Height.ToString());
        }
        public static string ToString(SizeF val)
        {
            return (val.Width.ToString() + ";" + val.Height.ToString());
        }
        public static string ToString(Rectangle val)
        {
            // The order X;Y;Width;Height matches the Rectangle constructor, so the reader needs no
            // reordering: Rectangle(10, 20, 300, 200) becomes "10;20;300;200".
            return (val.X.ToString() + ";" + val.Y.ToString() + ";" + val.Width.ToString() + ";" + val.Height.ToString());
        }
        public static string ToString(RectangleF val)
        {
            return (val.X.ToString() + ";" + val.Y.ToString() + ";" + val.Width.ToString() + ";" + val.Height.ToString());
        }
        /// <summary>
        /// Written in the order Left;Right;Top;Bottom. The Padding reader swaps the middle two
        /// parts back to the constructor's left, top, right, bottom order.
        /// </summary>
        public static string ToString(Padding val)
        {
            return (val.Left.ToString() + ";" + val.Right.ToString() + ";" + val.Top.ToString() + ";" + val.Bottom.ToString());
        }
        public static string ToString(PelteMex.Core.PageSize val)
        {
            // A null page size gives "", which the PageSize reader turns back into its default.
            if (val == null)
                return "";
            // Six parts in the order the reader expects. The reader limits its split to six, so a
            // ';' inside the description survives, but a ';' in the name shifts every later part.
            return (val.Name + ";" + val.Width + ";" + val.Height + ";" + val.HasMargin+ ";" + val.UnitType + ";" + val.Description);
        }
        public static string ToString(Unit val)
        {
            if (val == null)
                return "";
            // The enum is concatenated by its name, so a value of 2.5 in Inches is written as
            // "2.5;Inches".
            return (val.Value + ";" + val.UnitType);
        }
        /// <summary>
        /// Written as "#AARRGGBB", so opaque red is "#FFFF0000".
        /// </summary>
        public static string ToString(Color val)
        {
            return "#" + String.Format("{0:X2}{1:X2}{2:X2}{3:X2}", val.A, val.R, val.G, val.B);
        }
        public static string ToString(Font val)
        {
            if (val == null)
                return "";
            // Style flags combine into a comma-separated name such as "Bold, Italic". That text
            // contains no ';', so it stays a single part, and Enum.Parse in the reader accepts the
            // comma list.
            return (val.Size + ";" + val.FontFamily.Name + ";" + val.Style);
        }
        /// <summary>
        /// The binary form keeps the DateTime Kind along with the ticks.
        /// </summary>
        public static string ToString(System.DateTime val)
        {
            // The result is a signed 64-bit integer as text, which DateTime(string) reads back
            // with Int64.TryParse and FromBinary.
            return val.ToBinary().ToString();
        }
        public static string ToString(List<string> list)
        {
            // A null list gives "", and StringList maps "" back to null. Items are not escaped,
            // though. ["a", "", "b"] becomes "a,,b", which reads back as ["a", "b"], and an item
            // containing a comma reads back as two items.
            if (list == null)
                return ("");

            String str = "";
            bool first = true;
            foreach (string s in list)
            {
                if (!first)
                    str += ",";
                else
                    first = false;
                str += s;
            }
            return str;
        }

        /// <summary>
        /// A type not listed here returns an empty string. Enum types match through the subclass
        /// test.
        /// </summary>
        public static string ToString(object val, Type t)
        {
            // val is unboxed by a direct cast. A val that does not match t throws
            // InvalidCastException, and a null val with a value type throws
            // NullReferenceException. For enums, GetName returns null for a value that is not a
            // single defined member, such as a flags combination. In that case val.ToString() is
            // used, giving for example "Bold, Italic".
            if (t == T_Point) { return TextConverter.ToString((Point)val); }
            else if (t == T_PointF) { return TextConverter.ToString((PointF)val); }
            else if (t == T_Size) { return TextConverter.ToString((Size)val); }
            else if (t == T_SizeF) { return TextConverter.ToString((SizeF)val); }
            else if (t == T_Rectangle) { return TextConverter.ToString((Rectangle)val); }
            else if (t == T_RectangleF) { return TextConverter.ToString((RectangleF)val); }
            else if (t == T_Color) { return TextConverter.ToString((Color)val); }
            else if (t == T_Font) { return TextConverter.ToString((Font)val); }
            else if (t == T_DateTime) { return TextConverter.ToString((System.DateTime)val); }
            else if (t == T_StringList) { return TextConverter.ToString(((List<string>)val)); }


            else if (t == T_Bool) { return ((bool)val).ToString(); }
            else if (t == T_Int) { return ((int)val).ToString(); }
            else if (t == T_Float) { return ((float)val).ToString(); }
            else if (t == T_Double) { return ((double)val).ToString(); }
            else if (t == T_Enum || t.IsSubclassOf(T_Enum)) { return System.Enum.GetName(t, val) ?? val.ToString(); }

            else if (t == T_PageSize) { return TextConverter.ToString((PageSize)val); }
            else if (t == T_Unit) { return TextConverter.ToString((Unit)val); }


            return "";
        }
        #endregion To String

        #region From String
        /// <summary>
        /// Accepts "yes" and "no" in any case, as well as anything bool.TryParse takes. Any other
        /// text, including null, gives the default.
        /// </summary>
        public static bool Bool(string val, bool defaultValue)
        {
            // The static String.Equals accepts null without throwing. A null value fails both
            // checks and then fails TryParse, so it gives the default.
            if (String.Equals(val, "yes", StringComparison.OrdinalIgnoreCase))
                return true;
            else if (String.Equals(val, "no", StringComparison.OrdinalIgnoreCase))
                return false;

            bool result;
            // bool.TryParse accepts "true" and "false" in any case, with surrounding whitespace.
            // It does not accept "1" or "0", so those give the default.
            if (!bool.TryParse(val, out result))
                result = defaultValue;
            return result;
        }
        public static int Int(string val, int defaultValue)
        {
            int result;
            // Leading and trailing whitespace and a leading sign are accepted. Thousands
            // separators are not, so "1,000" gives the default, and so does an overflow such as
            // "2147483648".
            if (!Int32.TryParse(val, out result))
                result = defaultValue;
            return result;
        }
        public static float Float(string val, float defaultValue)
        {
            float result;
            // Parsing follows the current culture and also accepts exponent notation, so "1e3"
            // reads as 1000.
            if (!Single.TryParse(val, out result))
                result = defaultValue;
            return result;
        }
        public static double Double(string val, double defaultValue)
        {
            double result;
            // Same rules as Float, with double range and precision.
            if (!double.TryParse(val, out result))
                result = defaultValue;
            return result;
        }
        /// <summary>
        /// Enum.Parse accepts names, comma-separated names and numeric strings. Null or unknown
        /// text gives the default.
        /// </summary>
        public static object Enum(Type enumType, String val, object defaultValue)
        {
            // Enum.Parse throws for null, empty or unknown text, and also when enumType is not an
            // enum; each case returns defaultValue. Name matching is case-sensitive, so "bold"
            // fails. A numeric string such as "99" succeeds even when no member has that value.
            try { return System.Enum.Parse(enumType, val); }
            catch { return defaultValue; }
        }

        public static Point Point(string val)
        {
            // The one-argument readers pass a zero-valued default, so unreadable text gives (0,0).
            return Point(val, new Point());
        }
        public static Point Point(string val, Point defaultValue)
        {
            if (val != null && val.Length > 0)
            {
                // RemoveEmptyEntries drops empty parts, so "1;;2" reads as two parts.
                string[] values = val.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                // Exactly two parts are needed. "3;4" gives Point(3, 4), while "5" or "1;2;3"
                // gives the default.
                if (values.Length == 2)
                {
                    try
                    {
                        // Int32.Parse throws FormatException for "1.5" and OverflowException for
                        // out-of-range text. The catch turns both into the default.
                        return new Point(Int32.Parse(values[0]), Int32.Parse(values[1]));
                    }
                    catch
                    {
                        return defaultValue;
                    }
                }
            }
            return defaultValue;
        }
        public static PointF PointF(string val)
        {
            return PointF(val, new PointF());
        }
        public static PointF PointF(string val, PointF defaultValue)
        {
            if (val != null && val.Length > 0)
            {
                string[] values = val.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                // float.Parse uses the current culture, so under a comma-decimal culture "1,5;2"
                // reads as (1.5, 2). The ';' separator keeps the comma from splitting the value.
                if (values.Length == 2)
                {
                    try
                    {
                        return new PointF(float.Parse(values[0]), float.Parse(values[1]));
                    }
                    catch
                    {
                        return defaultValue;
                    }
                }
            }
            return defaultValue;
        }
        public static Size Size(string val)
        {
            return Size(val, new Size());
        }
        public static Size Size(string val, Size defaultValue)
        {
            if (val != null && val.Length > 0)
            {
                string[] values = val.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                // Negative parts are accepted, because Size itself allows negative width and
                // height.
                if (values.Length == 2)
                {
                    try
                    {
                        return new Size(Int32.Parse(values[0]), Int32.Parse(values[1]));
                    }
                    catch
                    {
                        return defaultValue;
                    }
                }
            }
            return defaultValue;
        }
        public static SizeF SizeF(string val)
        {
            return SizeF(val, new SizeF());
        }
        public static SizeF SizeF(string val, SizeF defaultValue)
        {
            if (val != null && val.Length > 0)
            {
                string[] values = val.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (values.Length == 2)
                {
                    try
                    {
                        return new SizeF(float.Parse(values[0]), float.Parse(values[1]));
                    }
                    catch
                    {
                        return defaultValue;
                    }
                }
            }
            return defaultValue;
        }
        public static Rectangle Rectangle(string val)
        {
            return Rectangle(val, new Rectangle());
        }
        public static Rectangle Rectangle(string val, Rectangle defaultValue)
        {
            if (val != null && val.Length > 0)
            {
                string[] values = val.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                // Exactly four parts in X;Y;Width;Height order are needed. Three or five parts
                // give the default.
                if (values.Length == 4)
                {
                    try
                    {
                        return new Rectangle(Int32.Parse(values[0]), Int32.Parse(values[1]),
                            Int32.Parse(values[2]), Int32.Parse(values[3]));
                    }
                    catch
                    {
                        return defaultValue;
                    }
                }
            }
            return defaultValue;
        }
        public static RectangleF RectangleF(string val)
        {
            return RectangleF(val, new RectangleF());
        }
        public static RectangleF RectangleF(string val, RectangleF defaultValue)
        {
            if (val != null && val.Length > 0)
            {
                string[] values = val.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (values.Length == 4)
                {
                    try
                    {
                        return new RectangleF(float.Parse(values[0]), float.Parse(values[1]),
                            float.Parse(values[2]), float.Parse(values[3]));
                    }
                    catch
                    {
                        return defaultValue;
                    }
                }
            }
            return defaultValue;
        }
        public static Padding Padding(string val)
        {
            // new Padding() has all four sides set to zero.
            return Padding(val, new Padding());
        }
        public static Padding Padding(string val, Padding defaultValue)
        {
            if (val != null && val.Length > 0)
            {
                string[] values = val.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                // Trace: "1;2;3;4" means Left 1, Right 2, Top 3, Bottom 4. It is passed to the
                // constructor as left 1, top 3, right 2, bottom 4.
                if (values.Length == 4)
                {
                    try
                    {
                        // Stored parts 1 and 2 are Right and Top, so they are swapped here to
                        // match the constructor order.
                        return new Padding(Int32.Parse(values[0]), Int32.Parse(values[2]),
                            Int32.Parse(values[1]), Int32.Parse(values[3]));
                    }
                    catch
                    {
                        return defaultValue;
                    }
                }
            }
            return defaultValue;
        }
        public static PageSize PageSize(string val)
        {
            // The default here is null, so unreadable text yields null, and callers must check for
            // it.
            return PageSize(val, null);
        }
        public static PageSize PageSize(string val, PageSize defaultValue)
        {
            if (String.IsNullOrEmpty(val)) 
                return defaultValue;

            // The split limit of 6 keeps further ';' characters inside the sixth part. Because
            // empty entries are not removed, an empty name or description still counts as a part.
            // With fewer than six parts, the default is returned.
            string[] values = val.Split(new Char[] { ';' }, 6);
            if (values.Length == 6)
            {
                try
                {
                    String name = values[0];
                    double width = double.Parse(values[1]);
                    double height = double.Parse(values[2]);
                    // Unlike Bool(string, bool), bool.Parse rejects "yes" and "no". Those values
                    // throw, and the catch returns the default.
                    bool hasMargin = bool.Parse(values[3]);
                    // An unknown unit name falls back to Inches instead of failing. A bad number
                    // or boolean returns the default.
                    UnitType unitType = (UnitType)TextConverter.Enum(typeof(UnitType), values[4], UnitType.Inches);
                    String desc = (values[5]);

                    // The constructor takes the description second, while the text stores it last.
                    return new PageSize(name, desc, width, height, hasMargin, unitType);
                }
                catch
                {
                    return defaultValue;
                }
            }
            return defaultValue;
        }
        public static Unit Unit(string val)
        {
            return Unit(val, null);
        }
        public static Unit Unit(string val, Unit defaultValue)
        {
            if (String.IsNullOrEmpty(val))
                return defaultValue;

            // Unlike the PageSize reader, this split removes empty parts, so "2.5;;Inches" still
            // has two parts.
            string[] values = val.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (values.Length == 2)
            {
                try
                {
                    double amt = double.Parse(values[0]);
                    // Only the number can fail here, because unit text that is not recognised
                    // becomes Inches.
                    UnitType unitType = (UnitType)TextConverter.Enum(typeof(UnitType), values[1], UnitType.Inches);
                    return new Unit(amt, unitType);
                }
                catch
                {
                    return defaultValue;
                }
            }
            return defaultValue;
        }
        public static Color Color(string val)
        {
            // Without a caller default, unreadable text gives White.
            return Color(val, System.Drawing.Color.White);
        }
        public static Color Color(string val, Color defaultValue)
        {
            // When FromHtml yields Color.Empty, for example from an empty string, the default is
            // returned.
            Color ret = System.Drawing.Color.Empty;
            // FromHtml also accepts named colours such as "Red" and the short "#RGB" form, so
            // hand-edited values are read as well. Text it cannot interpret throws, and the catch
            // returns the default.
            try { ret = ColorTranslator.FromHtml(val); }
            catch { ret = defaultValue; }

            if (ret == System.Drawing.Color.Empty)
                return defaultValue;
            return ret;
        }
        public static Font Font(string val)
        {
            return Font(val, new Font("arial", 10));
        }
        public static Font Font(string val, Font defaultValue)
        {
            // Please don't make them of different sizes in this file, it gets confusing
            if (String.IsNullOrEmpty(val))
                return defaultValue;

            // Parts missing from the text keep the default's family, size and style. The size is
            // truncated to an int, so 10.5 reads back as 10.
            String family = defaultValue != null ? defaultValue.FontFamily.Name : "arial";
            int size = defaultValue != null ? (int)defaultValue.Size : 10;
            FontStyle style = defaultValue != null ? defaultValue.Style : FontStyle.Regular;
            // Empty parts are removed before positions are counted, so "12;;Bold" gives ["12",
            // "Bold"], and "Bold" is then taken as the family name.
            string[] values = val.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (values != null)
            {
                // Float(string, float) is given the current size as its fallback, so a bad size
                // part keeps the earlier size. Trace: "12.75;Verdana" gives size 12, family
                // Verdana and the default's style.
                if (values.Length > 0) size = (int)Float(values[0], size);
                if (values.Length > 1) family = (values[1]);
                // A style name Enum.Parse rejects keeps the style taken from the default.
                if (values.Length > 2) style = (FontStyle)TextConverter.Enum(typeof(FontStyle), values[2], style);
            }
            // The font instance comes from SystemFontManager rather than being constructed here.
            return SystemFontManager.GetFont(family, size, style);
        }

        public static System.DateTime DateTime(string val)
        {
            // The default is the zero-tick DateTime value.
            return DateTime(val, new System.DateTime());
        }
        public static System.DateTime DateTime(string val, System.DateTime defaultValue)
        {
            try
            {
                // Besides the output of ToBinary, a plain non-negative tick count is also
                // accepted, because FromBinary reads it as an Unspecified kind.
                Int64 time;
                // Text that is not a number gives the default. The catch covers FromBinary
                // rejecting an out-of-range value.
                if (Int64.TryParse(val, out time))
                    return System.DateTime.FromBinary(time);
            }
            catch { }
            return defaultValue;
        }

        public static List<string> StringList(string val)
        {
            return StringList(val, null);
        }
        public static List<string> StringList(string val, List<string> defaultValue)
        {
            // Null or empty text returns null, not defaultValue. defaultValue is returned only
            // when the text holds nothing but commas.
            if (val == null || val.Length <= 0)
                return null;

            // Empty entries are removed, so ",a,,b," gives ["a", "b"] and ",,," gives no entries
            // at all.
            string[] values = val.Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (values == null || values.Length == 0)
                return (defaultValue);

            // Items are not trimmed, so "a, b" gives "a" and " b" with its leading space.
            List<string> list = new List<string>(values.Length);
            for (int i = 0; i < values.Length; ++i)
            {
                if (values[i].Length > 0)
                    list.Add(values[i]);
            }
            return list;
        }
        /// <summary>
        /// A type not listed here returns null. defaultValue must be a boxed value of type t, or
        /// its cast throws.
        /// </summary>
        public static object Parse(string val, Type t, object defaultValue)
        {
            // The branches cover the same types as ToString(object, Type), so text written by that
            // method for a listed type comes back through the matching reader here. For an enum
            // type, the boxed defaultValue is returned as it is when parsing fails.
            if (t == T_Point) { return Point(val, (Point)defaultValue); }
            else if (t == T_PointF) { return PointF(val, (PointF)defaultValue); }
            else if (t == T_Size) { return Size(val, (Size)defaultValue); }
            else if (t == T_SizeF) { return SizeF(val, (SizeF)defaultValue); }
            else if (t == T_Rectangle) { return Rectangle(val, (Rectangle)defaultValue); }
            else if (t == T_RectangleF) { return RectangleF(val, (RectangleF)defaultValue); }
            else if (t == T_Color) { return Color(val, (Color)defaultValue); }
            else if (t == T_Font) { return Font(val, (Font)defaultValue); }
            else if (t == T_DateTime) { return DateTime(val, (System.DateTime)defaultValue); }
            else if (t == T_StringList) { return StringList(val, (List<string>)defaultValue); }


            else if (t == T_Bool) { return Bool(val, (bool)defaultValue); }
            else if (t == T_Int) { return Int(val, (int)defaultValue); }
            else if (t == T_Float) { return Float(val, (float)defaultValue); }
            else if (t == T_Double) { return Double(val, (double)defaultValue); }
            else if (t == T_Enum || t.IsSubclassOf(T_Enum)) { return Enum(t, val, defaultValue); }
            else if (t == T_PageSize) { return PageSize(val, (PageSize)defaultValue); }
            else if (t == T_Unit) { return Unit(val, (Unit)defaultValue); }

            return null;
        }
        #endregion From String
    }
}
