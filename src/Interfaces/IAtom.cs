namespace PelteMex.Interfaces
{
    /// <summary>
    /// Marks a page object, or a system dialog that stands in for one, so the system dialog
    /// factory can hand atoms and dialogs around without naming their classes.
    /// </summary>
    public interface IAtom
    {
    }
}
