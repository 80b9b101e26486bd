/*
 * Pairs a label string with a language identifier; the constructor sets both, and the properties
 * read or replace either value without any checks.
 */
namespace PelteMex.LWData
{
    /// <summary>
    /// Association between label and languages
    /// </summary>
    public class LabelInLanguage
    {
        private LanguageID languageId;
        private string label;

        public LanguageID LangId
        {
            get
            {
                return languageId;
            }
            set
            {
                languageId = value;
            }
        }

        public string Label
        {
            get
            {
                return label;
            }
            set
            {
                label = value;
            }
        }

        /// <summary>
        /// Both values are stored as given, with no check, so the label may be null or empty.
        /// </summary>
        public LabelInLanguage(LanguageID langId, string lbl)
        {
            languageId = langId;
            label = lbl;
        }
    }
}
