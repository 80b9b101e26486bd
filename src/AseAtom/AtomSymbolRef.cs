/*
 * Wraps a SmartSym atom as an AtomRef so scripted actions can create symbol objects and change
 * their selection type. NewSymbol gets a SymbolReference from GetSymbolRef using the main window's
 * media manager, builds a SmartSym with no label and the SymbolOnly layout, names it, hands it to
 * AddAtomToCurrentPage and returns a new wrapper around it. CreateFromAtom wraps only SmartSym
 * atoms.
 */
using System.Drawing;
using PelteMex.Atom;
using PelteMex.LWData;
using ProjectSys;
using PelteMex.AseCore.Engine;
using Rectangle = System.Drawing.Rectangle;
using JetBrains.Annotations;
using PelteMex.AseActionCommon;

namespace PelteMex.AseAtom {
    [ActionAttr(ClassC = "this_DescriptionKey", Category = ActionCategory.Symbol)]
    public class AtomSymbolRef : AtomRef {
        #region members
        // renaming these class member variables to match their typical names
        // in other classes (Atom/Grid.cs, Atom/Pic.cs etc)
        // messed up the query list somehow
        public SmartSym _pic;
        #endregion

        #region static methods
        /// <summary>
        /// A null id gives a null reference, which NewSymbol passes on to the SmartSym unchanged.
        /// Any other id is bound to the given manager.
        /// </summary>
        [Pure]
        public static SymbolReference GetSymbolRef(MpsMediaCacheManager manager, string id) {
            if (id == null) return null;
            return new SymbolReference(id, 0, manager);
        }

        #endregion

        #region constructors

        public AtomSymbolRef(SmartSym pic) : base(pic) {
            _pic = pic;
        }

        #region object public actions - creation
        [ActionAttr(Flags = ActionFlags.LH,
            DescriptionC = "NewSymbol_DescriptionKey")]
        public static AtomSymbolRef NewSymbol(
            AtomContext context,
            [ActionParam(DescriptionC = "NewSymbol_name_desc")] 
            string name,
            [ActionParam(DescriptionC = "NewSymbol_rect_desc")]
            AseRectangle rect,
            [ActionParam(
                ParamType = ActionParamType.Symbol,
                DescriptionC = "NewSymbol_id_desc")]
            string id) {
            // create a smart sym with the image id, shown without a label
            var symRef = GetSymbolRef(context.MainWindow.MediaManager, id);

            var p = new SmartSym(
                context.MainWindow,
                (Rectangle) rect,
                symRef,
                (Label) null,
                SmartSymLayout.SymbolOnly
                );

            p.Name = name;
            
            // The page gets the SmartSym itself, and the returned AtomSymbolRef is a separate
            // wrapper around that same object.
            AddAtomToCurrentPage(
                context,
                p
            );
            return new AtomSymbolRef(p);
        }

        #endregion

        #region object public actions - info
        [ActionAttr(CanRename = true)]
        public override AtomSelectType SelectionType {
            get {
                return _pic.SelectionType;
            }
            set {
                _pic.SelectionType = value;
                // Invalidate follows the store, so the symbol is redrawn with the new selection
                // type.
                _pic.Invalidate();
            }
        }

        #endregion
        #endregion
        #region aseatom object interface
        /// <summary>
        /// The as-cast turns a null atom or any atom that is not a SmartSym into a null result
        /// instead of an exception.
        /// </summary>
        public static AtomSymbolRef CreateFromAtom(Atom.Atom atom) {
            var pic = atom as SmartSym;
            if (pic == null) return null;
            return new AtomSymbolRef(pic);
        }
        #endregion

    }
}
