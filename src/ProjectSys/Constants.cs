namespace ProjectSys
{
    /// <summary>The object types of pages and activities, as the page actions of scripts compare them.</summary>
    public static class Constants
    {
        public const int MPS_OBJTYPE_PAGE = (int)MpsObjectType.Page;
        public const int MPS_OBJTYPE_FOLDER = (int)MpsObjectType.Project;
        public const int MPS_OBJTYPE_MAINACTIVITY = (int)MpsObjectType.RootProject;
    }
}
