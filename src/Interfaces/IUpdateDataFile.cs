/*
 * Saves and loads a data file; neither call takes arguments or returns a result.
 */
using System.Windows;

namespace PelteMex.Interfaces
{
    public interface IUpdateDataFile
    {
        void SaveDataFile();
        void LoadDataFile();
    }
}
