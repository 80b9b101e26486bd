using System;

namespace ProjectSys
{
    /// <summary>
    /// How a project variable behaves: read-only to scripts, shown for setup, saved with the
    /// project or for the user when the project stops, and whether a list or table may grow.
    /// </summary>
    [Flags]
    public enum MpsVarFlags
    {
        None = 0,
        ReadOnly = 0x01,
        Setup = 0x02,
        IsSetup = Setup,
        SetupMask = Setup,
        SaveToProject = 0x04,
        SaveToUser = 0x08,
        SaveMask = SaveToProject | SaveToUser,
        AllowAddRemove = 0x10,
        ConstraintMask = AllowAddRemove,
    }
}
