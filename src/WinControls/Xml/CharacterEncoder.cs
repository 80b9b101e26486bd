/*
 * Escapes a string in one pass for text that must carry both XML entities and backslash escapes;
 * null, empty and whitespace-only input yield an empty string.
 */
using System.Linq;
using System.Text;


namespace PelteMex.WinControls.Xml
{
    public class CharacterEncoder
    {
        public static string Encode(string originalText)
        {

            // Whitespace-only input such as two spaces also returns empty, but a string with any
            // visible character keeps all of its whitespace.
            if (string.IsNullOrEmpty(originalText) || originalText.Trim().Length == 0)
            {
                return string.Empty;
            }

            // Each character is appended either escaped or as is, so one input character adds at
            // most six output characters, as with "&quot;".
            StringBuilder oReturn = new StringBuilder();
            for (int iLoop = 0; iLoop < originalText.Length; iLoop++)
            {
                // Each character is escaped once, so existing entities are encoded again: "&amp;"
                // becomes "&amp;amp;". Backslash and braces get a backslash prefix rather than an
                // XML entity.
                switch (originalText[iLoop])
                {
                    case '"':
                        oReturn.Append("&quot;");
                        break;
                    case '&':
                        oReturn.Append("&amp;");
                        break;
                    case '\'':
                        oReturn.Append("&apos;");
                        break;
                    case '<':
                        oReturn.Append("&lt;");
                        break;
                    case '>':
                        oReturn.Append("&gt;");
                        break;
                    case '\\':
                        oReturn.Append(@"\\");
                        break;
                    case '{':
                        oReturn.Append(@"\{");
                        break;
                    case '}':
                        oReturn.Append(@"\}");
                        break;
                    default:
                        oReturn.Append(originalText[iLoop]);
                        break;
                }
            }

            return oReturn.ToString();

        }
    }
}
