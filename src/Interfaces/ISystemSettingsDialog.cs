/*
 * A system dialog that must be handed an IDashboard through Initialize.
 */
using System.Windows;

namespace PelteMex.Interfaces
{
    public interface ISystemSettingsDialog : IAtomSystemDialog
    {
        void Initialize(IDashboard dashboard);
    }
}
