namespace PelteMex.Interfaces
{
    /// <summary>
    /// Marks the window that hosts the pages; system dialogs are created for one.
    /// </summary>
    public interface IMainWindow
    {
    }
}
