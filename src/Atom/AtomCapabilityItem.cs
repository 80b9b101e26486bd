/*
 * Pairs one atom with one capability in a plain holder; the constructor stores both arguments as
 * given, without checking either for null.
 */
namespace PelteMex
{
    namespace Atom
    {
        public class AtomCapabilityItem
        {
            // Public Data ////////////////////////////////////////////////////////////////
            public PelteMex.Atom.Atom  Atom;
            public Capability         Capability;

            // Public Method //////////////////////////////////////////////////////////////
            public AtomCapabilityItem(PelteMex.Atom.Atom atom, Capability capability)
            {
                Atom = atom;
                Capability = capability;
            }        
        }
    }
};
