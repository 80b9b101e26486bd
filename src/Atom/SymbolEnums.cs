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
        Never,
        /// <summary>
        /// As Default: the atom's own settings decide, and its symbolate location places the symbols.
        /// </summary>
        OnTop = Default
    }

}
