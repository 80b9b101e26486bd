namespace ProjectSys
{
    /// <summary>The object type IDs of the embedded media records of a project file.</summary>
    public enum ContentObjectTypes
    {
        Media = 1040,
        MCacheFolder = 1041,
    }
}
