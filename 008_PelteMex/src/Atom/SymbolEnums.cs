namespace PelteMex.Atom
{
    public enum SymbolMode
    {
        Off,
        On,
        Defer
    }

    public enum SymbolateType
    {
        Default,
        Always,
        Never
    }

}
