using System;
using System.Collections.ObjectModel;

namespace PelteMex.Interfaces
{
    /// <summary>
    /// A system dialog that also reports which atom interface types it can modify.
    /// </summary>
    public interface IAtomModifyMenu : IAtomSystemDialog, IAtom, System.IDisposable
    {
        // List of Atom Intefaces that this modify menu supports.
        ReadOnlyCollection<Type> AtomTypesModified { get; }
    }
}
