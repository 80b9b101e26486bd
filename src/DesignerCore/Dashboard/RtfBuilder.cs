using System.Text;

namespace PelteMex.DesignerCore.Dashboard
{
    /// <summary>
    /// Text is inserted as given. Callers must escape backslashes and braces themselves.
    /// </summary>
    class RtfBuilder
    {

        private StringBuilder _builder = new StringBuilder();

        /// <summary>Adds a bolded string to the RTF. Remember to escape any escape
        /// characters before adding it to the builder.</summary>
        public void AppendBold(string text)
        {
            // An RTF control word ends at a space, which is not shown. Without it, "\bHello" would
            // be read as one control word.
            _builder.Append(@"\b "); // the space is required!
            _builder.Append(text);
            _builder.Append(@"\b0 "); // the space is required!
        }

        /// <summary>Adds a string to the RTF. Remember to escape any escape
        /// characters before adding it to the builder.</summary>
        public void Append(string text)
        {
            _builder.Append(text);
        }

        /// <summary>Adds a string followed by an RTF line break. The text should not
        /// already contain the escaped RTF line break. Remember to escape any escape
        /// characters before adding it to the builder.</summary>
        public void AppendLine(string text)
        {
            _builder.Append(text);
            _builder.Append(@"\line "); // the space is required!
        }

        /// <summary>Returns the final RTF string.</summary>
        public string ToRtf()
        {
            // The space after \ansi ends that control word before the content starts.
            return @"{\rtf1\ansi " + _builder.ToString() + @" }";
        }
    }
}
