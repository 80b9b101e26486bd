using System.Web.Services;
using System.Web.Services.Protocols;


namespace PelteMex.AtlasCore.EvneliaMasterSrv
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void CheckInCompletedEventHandler(object sender, CheckInCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void CreateDeviceBackupGroupCompletedEventHandler(object sender, CreateDeviceBackupGroupCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void CreateDeviceBackupGroupV2CompletedEventHandler(object sender, CreateDeviceBackupGroupV2CompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void CreateErrorReportCompletedEventHandler(object sender, CreateErrorReportCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void DeleteDeviceAttachmentsCompletedEventHandler(object sender, DeleteDeviceAttachmentsCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void DeleteDeviceBackupGroupCompletedEventHandler(object sender, DeleteDeviceBackupGroupCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void DeleteDeviceBackupGroupItemCompletedEventHandler(object sender, DeleteDeviceBackupGroupItemCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void DoesNewDeviceSoftwareReleaseExistCompletedEventHandler(object sender, DoesNewDeviceSoftwareReleaseExistCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void GetAssignmentsCompletedEventHandler(object sender, GetAssignmentsCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void GetDeviceBackupGroupsCompletedEventHandler(object sender, GetDeviceBackupGroupsCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void GetDeviceBackupGroupDetailsCompletedEventHandler(object sender, GetDeviceBackupGroupDetailsCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void GetDeviceVoiceListCompletedEventHandler(object sender, GetDeviceVoiceListCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void GetExactSymbolFromSearchCompletedEventHandler(object sender, GetExactSymbolFromSearchCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void GetExactSymbolFromSearchListCompletedEventHandler(object sender, GetExactSymbolFromSearchListCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void GetExactSymbolsFromSearchCompletedEventHandler(object sender, GetExactSymbolsFromSearchCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void GetInflectedFormCompletedEventHandler(object sender, GetInflectedFormCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void GetInflectedFormsCompletedEventHandler(object sender, GetInflectedFormsCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void GetInflectedWordPhraseCompletedEventHandler(object sender, GetInflectedWordPhraseCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void GetInstitutionDetailsCompletedEventHandler(object sender, GetInstitutionDetailsCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void GetLemmasFromTagCompletedEventHandler(object sender, GetLemmasFromTagCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void GetMyInstitutionMembersCompletedEventHandler(object sender, GetMyInstitutionMembersCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void GetProjectCompletedEventHandler(object sender, GetProjectCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void GetProjectLatestChangesCompletedEventHandler(object sender, GetProjectLatestChangesCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void GetProjectThumbnailsCompletedEventHandler(object sender, GetProjectThumbnailsCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void GetProjectVarsCompletedEventHandler(object sender, GetProjectVarsCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void GetSessionOwnerDetailsCompletedEventHandler(object sender, GetSessionOwnerDetailsCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void GetSetupOptionsCompletedEventHandler(object sender, GetSetupOptionsCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void GetSpellingSuggestionsCompletedEventHandler(object sender, GetSpellingSuggestionsCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void GetSymbolsFromTagCompletedEventHandler(object sender, GetSymbolsFromTagCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void GetTransformWordCompletedEventHandler(object sender, GetTransformWordCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void GetUserDirectoryStructureCompletedEventHandler(object sender, GetUserDirectoryStructureCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void GetUserFilesForDirectoryCompletedEventHandler(object sender, GetUserFilesForDirectoryCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void GetWordPredictionCompletedEventHandler(object sender, GetWordPredictionCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public delegate void CheckIfUsersPasswordMatchesForGivenInstitutionMemberCompletedEventHandler(object sender, CheckIfUsersPasswordMatchesForGivenInstitutionMemberCompletedEventArgs e);
}
