using PelteMex.AppManager;

namespace ProjectSys
{
    /// <summary>The host's strings (IAppManagerUI.AppStrings) the project system reads, by their AppString index.</summary>
    public enum StringId
    {
        PERSONAL_TEMPLATES_PATH = AppString.UserTemplatesDir,
        PERSONAL_CONTENT_PATH = AppString.UserProjectsDir,
    }
}
