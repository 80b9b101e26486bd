namespace ProjectSys
{
    /// <summary>The kinds of system folder a project folder keeps beside its pages.</summary>
    public enum SysFolderType
    {
        Macros,
    }
}
