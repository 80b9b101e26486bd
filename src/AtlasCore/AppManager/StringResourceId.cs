/*
 * Names the host strings by the ids a headless host fills them under. Each id's value equals the
 * AppString index that the rest of the program reads the string by. A string filled under an id is
 * therefore read back through its AppString with no translation table, and changing a value here
 * moves the string to another AppString slot. The ids' own names do not have to match their
 * AppString names.
 */
using PelteMex.AppManager;

namespace PelteMex.AtlasCore.AppManager
{
    /// <summary>
    /// The host strings (IAppManagerUI.AppStrings) by the names the headless host fills them
    /// under. Each stands at the AppString index the rest of the program reads it by; the few
    /// with no AppString come after those.
    /// </summary>
    public enum StringResourceId
    {
        /// <summary>
        /// Each id must keep the exact AppString it is set from, because the pairing itself carries
        /// the meaning and the order of the lines does not.
        /// </summary>
        CompanyName = AppString.Company,
        AppDesignTitle = AppString.FullAppTitle,
        AppTitleShort = AppString.AppTitle,
        AppDesignTitleShort = AppString.AppTitleShared,
        AppInstallerName = AppString.ConnectAppTitle,
        AppInstallerNameShort = AppString.ConnectDirTitle,
        AppInstallerEXE = AppString.ConnectProcName,
        AppInstallerEXEWithExt = AppString.ConnectExeName,
        GadgetsFolderName = AppString.GadgetsDirTitle,
        ProjectsFolderName = AppString.ProjectsDirTitle,
        TemplatesFolderName = AppString.TemplatesDirTitle,
        MediaFolderName = AppString.MediaDirTitle,
        RecentProjectTemplatesFolderName = AppString.RecentProjTemplatesKey,
        RecentPageTemplatesFolderName = AppString.RecentPageTemplatesKey,
        RecentProjectsFolderName = AppString.RecentProjectsKey,
        UserPath = AppString.DefaultUserDataDir,
        PlayerTemplatesLocation = AppString.UserTemplatesDir,
        PlayerProjectsLocation = AppString.UserProjectsDir,
        PlayerGadgetsLocation = AppString.UserGadgetsDir,
        CommonDocsRoot = AppString.DefaultSharedDataDir,
        CommonTemplatesDefaultLocation = AppString.SharedTemplatesDir,
        CommonGadgetsDefaultLocation = AppString.SharedGadgetsDir,
        FileVersion = AppString.VersionNumber,
        SoundsFolderName = AppString.SoundsDirTitle,
        RecordingsDefaultLocation = AppString.UserRecordingsDir,
        TextDocs = AppString.TextFilesDirTitle,
        TextDocsDefaultLocation = AppString.UserTextFilesDir,
        IconLibrary = AppString.OnlineHelpURL,
        CommonSoundsDefaultLocation = AppString.SharedSoundsDir,
        CopyrightString = AppString.CopywriteNotice,
        Help = AppString.HelpFileUri,
        SoftwareGuideName = AppString.SoftwareGuide,
        RecFolderName = AppString.RecordingsDirTitle,
        VideosFolderName = AppString.VideosDirTitle,
        CommonVideoDefaultLocation = AppString.SharedVideosDir,
        DocumentsFolderName = AppString.DocumentationDirTitle,
        CommonDocsDefaultLocation = AppString.SharedDocsDir,
        PaidContentFolderName = AppString.StandaloneDirTitle,
        FileVersionShort = AppString.ProductVersionNumber,
        /// <summary>
        /// Ids with no AppString are numbered from MAX_AppStrings upward, so they never share an
        /// index with an AppString. N_StringResourceIds, which comes after them, gives the total
        /// count.
        /// </summary>
        CompanyNameNoSpace = AppString.MAX_AppStrings,
        /// <summary>Counts the ids; stays last.</summary>
        N_StringResourceIds
    }
}
