/*
 * One parameterless method; ISystemSettingsDialog.Initialize receives an object of this type.
 */
using System.Windows;

namespace PelteMex.Interfaces
{
    public interface IDashboard
    {
        void ToggleDashboard();
    }
}
