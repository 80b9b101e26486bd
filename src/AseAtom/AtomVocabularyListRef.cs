using PelteMex.AseCore.Engine;
using PelteMex.Atom;
using PelteMex.LWData;
using Atom = PelteMex.Atom.Atom;
using PelteMex.AseActionCommon;

namespace PelteMex.AseAtom {
    /// <summary>
    /// Script wrapper around a SearchBox atom used as a vocabulary list; it adds no actions of its
    /// own.
    /// </summary>
    [ActionAttr(ClassC = "this_DescriptionKey", Category = ActionCategory.VocabularyList)]
    public class AtomVocabularyListRef : AtomRef {
        #region members
        // renaming these class member variables to match their typical names
        // in other classes (Atom/Grid.cs, Atom/Pic.cs etc) seems to mess up
        // the query list
        public SearchBox _vocListBox;
        #endregion

        #region constructors

        public AtomVocabularyListRef(SearchBox vlBox) : base(vlBox) {
            _vocListBox = vlBox;
        }
        #endregion
        #region aseatom object interface
        /// <summary>
        /// Returns null for any atom that is not a SearchBox.
        /// </summary>
        public static AtomVocabularyListRef CreateFromAtom(Atom.Atom atom) {
            var vlBox = atom as SearchBox;
            if (vlBox == null) return null;
            return new AtomVocabularyListRef(vlBox);
        }
        #endregion
    }
}
