/*
 * Reads characters from a BinaryReader and splits them into tokens, or writes text, numbers,
 * quoted strings and line breaks to a BinaryWriter, with the constructor choosing the direction.
 * GetToken first calls SkipWhiteSpaceOrComment to drop blanks and // comments. It then pulls
 * characters through NextChar, which serves a one-character pushback slot before the stream and
 * reports end of input as '\0'. The text and numeric value of the last token stay in fields until
 * the next GetToken call.
 */
using System;
using System.IO;

namespace PelteMex.LWData {
    // Produces a tokenized reading of a word list, and writes tokens back out.
    // Numbers and identifiers are returned as the Number and Atom token types.
    public class Tokenizer {
        /// <summary>
        /// Each constructor sets one of these and leaves the other null; GetToken reads through br
        /// and the Write methods write through bw.
        /// </summary>
        private BinaryReader br;
        private BinaryWriter bw;
        /// <summary>
        /// Pushback slot: GetToken stores here the character that ended a number or atom, and
        /// NextChar returns it before reading more; '\0' marks the slot as empty.
        /// </summary>
        private char prevChar;
        private int number;
        /// <summary>
        /// For a String token this holds the contents without quotes or escapes, and for a Number
        /// the digits without the sign.
        /// </summary>
        private String token;
        /// <summary>
        /// Starts at 1 and rises once for each '\n' read from the stream.
        /// </summary>
        private int lineNumber;

        public int Number { get { return number; } }
        public String Token { get { return token; } }
        public int LineNumber { get { return lineNumber; } }

        public bool IsAtomChar(char ch) {
            return (Char.IsLetterOrDigit(ch) || (ch == '_'));
        }

        // Used for reading
        public Tokenizer(BinaryReader binRead) {
            br = binRead;
            bw = null;
            prevChar = '\0';
            lineNumber = 1;
        }

        // Used for writing
        public Tokenizer(BinaryWriter binWrite) {
            br = null;
            bw = binWrite;
        }

        public bool WriteUnicodeID() {
            if (bw == null) {
                return false;
            }

            // Writes FF FE, the UTF-16 little-endian byte order mark, which
            // SkipWhiteSpaceOrComment later skips as 0xFEFF; in reading mode nothing is written
            // and false is returned.
            bw.Write((byte)0xff);
            bw.Write((byte)0xfe);
            return true;
        }

        // Get a blank-space delimited token and its type
        public TokenType GetToken() {
            token = "";
            char ch = this.SkipWhiteSpaceOrComment();
            if (ch == '\0')
                return TokenType.NoMoreTokens;

            switch (ch) {
                case '\"':
                    token = "";
                    while (true) {
                        ch = NextChar();
                        if (ch == '\"')
                            break;
                        // A backslash makes the next character literal, so a backslash before a
                        // quote adds the quote instead of closing the string.
                        if (ch == '\\')
                            ch = NextChar();
                        // End of input before the closing quote turns the whole string into a
                        // BadToken.
                        if (ch == '\0')
                            return TokenType.BadToken;
                        token += ch.ToString();
                    }
                    return TokenType.String;

                case '=':
                    return TokenType.Equals;

                case ',':
                    return TokenType.Comma;

                case ';':
                    return TokenType.Semicolon;

                case ':':
                    return TokenType.Colon;

                case '.':
                    return TokenType.Period;

                default:
                    // The '-' is consumed to test for a number: for -42 the token becomes "42",
                    // Int32.Parse gives 42, and negation gives -42.
                    bool negative = false;
                    if (ch == '-') {
                        negative = true;
                        ch = NextChar();
                    }

                    if (Char.IsDigit(ch)) {
                        while (Char.IsDigit(ch)) {
                            token += ch.ToString();
                            ch = NextChar();
                        }

                        // The first non-digit has already been read, so it is pushed back for the
                        // next GetToken call.
                        prevChar = ch;

                        number = Int32.Parse(token);
                        if (negative)
                            number = -number;
                        return TokenType.Number;
                    }

                    if (negative) {
                        prevChar = ch;
                        ch = '-';
                    }

                    // Any other punctuation, such as '(', is consumed and yields BadToken.
                    if (!this.IsAtomChar(ch))
                        return TokenType.BadToken;

                    while (IsAtomChar(ch)) {
                        token += ch.ToString();
                        ch = NextChar();
                    }
                    prevChar = ch;
                    return TokenType.Atom;
            }
        }

        // Write a number or word to the output writer
        public bool Write(String str) {
            // Only IOException becomes a false result; other exceptions propagate.
            try {
                bw.Write(str.ToCharArray());
                return true;
            }
            catch (IOException) {
                return false;
            }
        }

        public bool Write(Int32 val) {
            try {
                bw.Write(val.ToString().ToCharArray());
                return true;
            }
            catch (IOException) {
                return false;
            }
        }

        public bool WriteAsString(String str) {
            try {
                // The text goes out exactly as given between quotes, so GetToken reads it back as
                // a String token.
                bw.Write("\"".ToCharArray());
                bw.Write(str.ToCharArray());
                bw.Write("\"".ToCharArray());
                return true;
            }
            catch (IOException) {
                return false;
            }
        }

        public bool NewLine() {
            try {
                // GetToken skips CR and LF as white space, and LineNumber counts the LF.
                bw.Write("\r\n".ToCharArray());
                return true;
            }
            catch (IOException) {
                return false;
            }
        }

        // Private utility functions

        private char SkipWhiteSpaceOrComment() {
            char ch;

            // Reads until a character that is not white space, 0xFEFF or 0xFFFF; a comment is
            // consumed through its '\n', which then counts as white space, so the loop goes on.
            while ((ch = NextChar()) != '\0') {
                // Found start of comment sequence?
                if ((ch == '/') && (br.PeekChar() == '/')) {
                    while ((ch = NextChar()) != '\n') {
                        if (ch == '\0')
                            return '\0';
                    }
                }

                if (!Char.IsWhiteSpace(ch)
                    && (ch != (char)0xFEFF)
                    && (ch != (char)0xFFFF))
                    break;
            }
            return ch;
        }

        private char NextChar() {
            // A pushed-back character was already counted, so returning it here leaves lineNumber
            // unchanged.
            if (prevChar != '\0') {
                char ch = prevChar;
                prevChar = '\0';
                return ch;
            }

            try {
                if (br.PeekChar() == -1)
                    return '\0';

                var ch = br.ReadChar();

                if (ch == '\n')
                    lineNumber++;

                return ch;
            }
            catch (EndOfStreamException) {
                return '\0';
            }
        }
    }
}
