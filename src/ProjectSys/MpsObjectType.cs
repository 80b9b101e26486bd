namespace ProjectSys
{
    /// <summary>
    /// The object type IDs of a project file's records (DataRecord.ObjectTypeID), from which
    /// MpsManager makes the right class again when it loads the file. They stay clear of the
    /// record store's own kinds (below 100).
    /// </summary>
    public enum MpsObjectType
    {
        Unknown = -1,
        Project = 1010,
        Folder = 1011,
        RootProject = 1012,
        SystemFolder = 1013,
        Page = 1030,
        Gadget = 1031,
        Macro = 1032,
        MacroFile = Macro,
        VariableStore = 1033,
        Table = 1034,
    }
}
