/*
 * Holds a font descriptor plus text and background colors, and turns them into brace markup tokens
 * or XML child elements. GetMarkup emits a token only for a property that differs from the
 * previous format, or every token when there is no previous format. Load begins from defaults and
 * overrides them from the recognized child elements that Save writes, each carrying its data in a
 * "value" attribute. Equality compares colors by their ARGB components and compares the font's
 * name, point size and style.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using PelteMex.Core;
using System.Drawing;

namespace PelteMex.Atom
{
    public class TextFormatting
    {
        private FontDescr _font;
        private System.Drawing.Color _color;
        private System.Drawing.Color _bkgColor;

        public FontDescr FontDescr
        {
            get
            {
                return _font;
            }
            set
            {
                _font = value;
            }
        }

        /// <summary>
        /// Delegates to FontDescr.GetFont, so the Font is created on first use and reused until a
        /// name, size or style change clears it.
        /// </summary>
        public Font Font
        {
            get
            {
                return _font.GetFont();
            }
        }


        public Color TheColor
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
            }
        }

        public Color BackgroundColor
        {
            get
            {
                return _bkgColor;
            }
            set
            {
                _bkgColor = value;
            }
        }


        public TextFormatting(FontDescr font, System.Drawing.Color color, System.Drawing.Color bkgColor)
        {
            _font = font;
            _color = color;
            _bkgColor = bkgColor;
        }

        public TextFormatting(TextFormatting format)
        {
            // A null source leaves the FontDescr null and both colors at their default value.
            if (format == null)
                return;
            // Builds a new descriptor from name, size and style instead of sharing it, so the copy
            // gets its own lazily created Font and later edits to either format stay separate.
            _font = new FontDescr(format.FontDescr.Name, format.FontDescr.PtSize, format.FontDescr.Style);
            _color = format.TheColor;
            _bkgColor = format.BackgroundColor;

        }

        /// <summary>
        /// Gets the markup based on the passed in previous format.
        /// </summary>
        /// <param name="prevFormat">The previous format.</param>
        /// <returns>Formatting string.</returns>
        public string GetMarkup(TextFormatting prevFormat)
        {
            StringBuilder formatString = new StringBuilder();

            // The names are compared with !=, which is case-sensitive, so a change only in case
            // still emits a face token.
            if (prevFormat == null || prevFormat.FontDescr.Name != _font.Name)
            {
                formatString.Append("{:face='");
                formatString.Append(_font.Name);
                formatString.Append("'}");
            }
            if (prevFormat == null || prevFormat.FontDescr.PtSize != _font.PtSize)
            {
                formatString.Append("{:ptSz=");
                formatString.Append(_font.PtSize);
                formatString.Append('}');
            }

            // Each style is reported on its own; for example, a previous Bold format followed by
            // an Italic one yields "{:b-}{:i}".
            MaybeAppendStyleAttribute(prevFormat, FontStyle.Bold, ":b", formatString);
            MaybeAppendStyleAttribute(prevFormat, FontStyle.Italic, ":i", formatString);
            MaybeAppendStyleAttribute(prevFormat, FontStyle.Underline, ":u", formatString);
            MaybeAppendStyleAttribute(prevFormat, FontStyle.Strikeout, ":strike", formatString);

            // Colors are compared by their A, R, G and B components only, so a named color and a
            // FromArgb color with the same components count as equal.
            if (prevFormat == null || !SameColor(prevFormat.TheColor, _color))
            {
                formatString.Append("{:color=");
                // Writes the components as decimal A,R,G,B; opaque red gives
                // "{:color=255,255,0,0}".
                ColorMarkup(_color, formatString);
                formatString.Append('}');
            }

            if (prevFormat == null || !SameColor(prevFormat.BackgroundColor, _bkgColor))
            {
                formatString.Append("{:bkgColor=");
                ColorMarkup(_bkgColor, formatString);
                formatString.Append('}');
            }

            return formatString.ToString();
        }

        public static TextFormatting Load(XPathNavigator node)
        {
            // Defaults used for any element that is absent: Arial at 10 points, regular style,
            // black text on a transparent background.
            TextFormatting Format = new TextFormatting(new FontDescr("Arial", 10f, System.Drawing.FontStyle.Regular),
                System.Drawing.Color.Black, System.Drawing.Color.Transparent);

            XPathNodeIterator iter = node.SelectChildren(XPathNodeType.Element);
            while (iter.MoveNext())
            {
                // Element names match case-insensitively and unknown elements are skipped; a
                // repeated element overwrites the earlier value.
                if (String.Equals(iter.Current.Name, @"face", StringComparison.OrdinalIgnoreCase))
                    Format.FontDescr.Name = iter.Current.GetAttribute("value", string.Empty);
                else if (String.Equals(iter.Current.Name, @"ptSz", StringComparison.OrdinalIgnoreCase))
                    Format.FontDescr.PtSize = TextConverter.Float(iter.Current.GetAttribute("value", string.Empty), 0f);
                else if (String.Equals(iter.Current.Name, @"style", StringComparison.OrdinalIgnoreCase))
                {
                    // Save writes Style.ToString(), such as "Bold, Italic", so the value is split
                    // on commas and each trimmed part is OR'ed in; a part that resolves to Regular
                    // (zero) adds nothing.
                    String[] styles = iter.Current.GetAttribute("value", string.Empty).Split(new Char[]{','});
                    FontStyle fStyle = FontStyle.Regular;
                    for(int i = 0; i < styles.Length; i++)
                    {
                        String trim = styles[i].Trim();
                        fStyle |= (FontStyle)TextConverter.Enum(typeof(FontStyle), trim, FontStyle.Regular);
                    }

                    Format.FontDescr.Style = fStyle;
                }
                else if (String.Equals(iter.Current.Name, "textColor", StringComparison.OrdinalIgnoreCase))
                    Format.TheColor = TextConverter.Color(iter.Current.GetAttribute("value", string.Empty));
                else if (String.Equals(iter.Current.Name, "backgroundColor", StringComparison.OrdinalIgnoreCase))
                    Format.BackgroundColor = TextConverter.Color(iter.Current.GetAttribute("value", string.Empty));

            }

            // A ptSz that ends up as zero, including a missing or unparsable one if the converter
            // falls back to 0f, becomes 10 points.
            if (Format.FontDescr.PtSize == 0)
                Format.FontDescr.PtSize = 10f;

            return Format;
        }

        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement("face");
            writer.WriteAttributeString("value", FontDescr.Name);
            writer.WriteEndElement();

            writer.WriteStartElement("ptSz");
            // The number is written with the current culture's formatting.
            writer.WriteAttributeString("value", FontDescr.PtSize.ToString());
            writer.WriteEndElement();

            // A combined style is written as one comma-separated value, which Load splits apart
            // again.
            writer.WriteStartElement("style");
            writer.WriteAttributeString("value", FontDescr.Style.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement("textColor");
            writer.WriteAttributeString("value", TextConverter.ToString(TheColor));
            writer.WriteEndElement();

            writer.WriteStartElement("backgroundColor");
            writer.WriteAttributeString("value", TextConverter.ToString(BackgroundColor));
            writer.WriteEndElement();
        }
        #region Private Methods
        /// <summary>
        /// Matches on all four ARGB components, the same test that IsSameColor applies for the
        /// operators.
        /// </summary>
        private bool SameColor(System.Drawing.Color color1, System.Drawing.Color color2)
        {
            return color1.A == color2.A && color1.B == color2.B && color1.G == color2.G && color1.R == color2.R;
        }

        private void MaybeAppendStyleAttribute(TextFormatting prevFormat, FontStyle fontStyle, String abbr, StringBuilder formatString)
        {
            bool thisStyle = this._font.GetStyleAttribute(fontStyle);
            // GetStyleAttribute is false for Regular, so a format with no styles reports every
            // style as off.
            if (prevFormat == null || prevFormat.FontDescr.GetStyleAttribute(fontStyle) != thisStyle)
            {
                formatString.Append('{');
                formatString.Append(abbr);
                // A trailing '-' marks the style as switched off, as in "{:b-}".
                if (!thisStyle)
                    formatString.Append('-');
                formatString.Append('}');
            }
        }

        private static void ColorMarkup(Color color, StringBuilder formatString)
        {
            formatString.Append(color.A);
            formatString.Append(',');
            formatString.Append(color.R);
            formatString.Append(',');
            formatString.Append(color.G);
            formatString.Append(',');
            formatString.Append(color.B);
        }


        #endregion //Private methods


        #region Operators
        /// <summary>
        /// The casts to object make the null checks use reference comparison instead of calling
        /// this operator again. Two nulls are equal, and a single null is unequal.
        /// </summary>
        public static bool operator ==(TextFormatting format1, TextFormatting format2)
        {
            if ((object) format1 == null)
                return((object)format2 == null);
            else if ((object) format2 == null)
                return false;
             // The name comparison here is case-sensitive, like the one in GetMarkup.
             if (!IsSameColor(format1.BackgroundColor, format2.BackgroundColor) ||
                !IsSameColor(format1.TheColor, format2.TheColor) ||
                format1.FontDescr.Name != format2.FontDescr.Name ||
                format1.FontDescr.PtSize != format2.FontDescr.PtSize ||
                format1.FontDescr.Style != format2.FontDescr.Style)
                return false;

             return true;

        }

        private static bool IsSameColor(Color c1, Color c2)
        {
            return c1.A == c2.A && c1.R == c2.R &&  c1.G == c2.G &&  c1.B == c2.B;
        }

        public static bool operator !=(TextFormatting format1, TextFormatting format2)
        {
            return !(format1 == format2);
        }
        /// <summary>
        /// A non-TextFormatting argument becomes null through 'as', and since this instance is not
        /// null the result is false.
        /// </summary>
        public override bool Equals(Object obj)
        {
            return (this == (obj as TextFormatting));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion
    }
}
