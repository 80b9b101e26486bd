namespace PelteMex.Atom
{
    public class TextFormatPair
    {
        public string Text { get; set; }
        public TextFormatting Format { get; set; }
        /// <summary>
        /// Indicates whether or not it is an actual word (as opposed to whitespace)
        /// </summary>
        public bool IsWord { get; set; }

        /// <summary>
        /// Set independently of IsWord; nothing here checks Text for punctuation.
        /// </summary>
        public bool HasPunc { get; set; }

        /// <summary>
        /// Values are stored as given, with no checks on text or format.
        /// </summary>
        public TextFormatPair(string text, TextFormatting format, bool isWord, bool hasPunc)
        {
            Text = text;
            Format = format;
            IsWord = isWord;
            HasPunc = hasPunc;
        }
    }
}
