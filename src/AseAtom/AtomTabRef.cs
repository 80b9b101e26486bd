/*
 * Wraps a single Tab atom as an AtomRef so scripts can refer to one tab of a tab control, as
 * AtomTabControlRef.GetTab returns it. CreateFromAtom wraps an atom only when it is a Tab. The
 * private Tab helper recovers the wrapped tab from a context whose ThisObject is an AtomTabRef.
 */
using PelteMex.Atom;
using PelteMex.LWData;
using PelteMex.AseCore.Engine;
using Atom = PelteMex.Atom.Atom;
using JetBrains.Annotations;
using PelteMex.AseActionCommon;

namespace PelteMex.AseAtom {
    [ActionAttr(ClassC = "tabRef_DescriptionKey",
        Category = ActionCategory.TabControl)]
    public class AtomTabRef : AtomRef {
        #region members
        // renaming these class member variables to match their typical names
        // in other classes (Atom/Grid.cs, Atom/Pic.cs etc) seems to mess up
        // the query list
        public Tab _tab;
        #endregion

        #region constructors

        public AtomTabRef(Tab tab) : base(tab) {
            _tab = tab;
        }
        #endregion
        #region aseatom object interface
        public static AtomTabRef CreateFromAtom(Atom.Atom atom) {
            var tab = atom as Tab;
            if (tab == null) return null;
            return new AtomTabRef(tab);
        }
        #endregion

        #region private instance methods
        /// <summary>
        /// Accepts AtomTabRef and derived types through the exact-type and IsSubclassOf checks. Any
        /// other ThisObject, or none, gives null.
        /// </summary>
        [Pure]
        private static Tab Tab(AtomContext context) {
            if (context.ThisObject == null) return null;
            var thisObjectType = context.ThisObject.GetType();
            if (thisObjectType == typeof (AtomTabRef)
                || thisObjectType.IsSubclassOf(typeof (AtomTabRef))) {
                return ((AtomTabRef) context.ThisObject)._tab;
            }
            return null;
        }
        #endregion
    }
}
