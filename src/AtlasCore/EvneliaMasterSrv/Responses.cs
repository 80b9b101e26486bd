namespace PelteMex.AtlasCore.EvneliaMasterSrv {
    // The data types of the master service's answers, with the members the program reads.

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class ActivityListSearchResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class CheckPlayerIfUsersPasswordMatchesForGivenInstitutionMemberResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class CreatePlayerErrorReportResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerAssignmentsResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerCreateDeviceBackupGroupResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerDeleteDeviceAttachmentResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerDeleteDeviceBackupGroupItemResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerDeleteDeviceBackupGroupResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerDeviceVoiceListResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerDoesNewDeviceSoftwareReleaseExistResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerExactSymbolFromSearchListResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerExactSymbolFromSearchResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerExactSymbolsFromSearchResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerGetDeviceBackupGroupDetailsResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerGetDeviceBackupGroupsResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerGetProjectThumbnailsResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerInflectedFormResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerInflectedFormsResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerInflectedWordPhraseResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerInstitutionDetailsResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerIsKnownWordResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerIsKnownWordsResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerIsPartOfSpeechResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerLemmasFromTagResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerMyInstitutionMembersResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerProjectLatestChangesResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerProjectResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerProjectVarsResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerSearchMyMediaResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerSessionOwnerDetailsResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerSetSymbolateOverrideResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerSetupOptionsReponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerSpellingSuggestionsResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerSymbolsFromTagResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerTransformWordResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerUpdateDeviceContentTitleUserPermissionResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerUserFileDirectoryStructureResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerUserFilesForDirectoryResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerWordPredictionResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class GetPlayerWordPredictionWithBestSymbolMatchResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class LoginResponse {
        public string SessionID;

        public long ID;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class PlayerCheckinResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class PlayerLogOutResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class ProcessEvneliaPerformanceEventsResponse {
        public ErrorDetails ErrorDetails;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class SavePlayerProjectAsResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class SavePlayerProjectResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class SetPlayerDeviceMetadataResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class SetPlayerSetupOptionsReponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class StartPlayerActivityResponse {
        public long InstitutionMemberPerformanceStatId;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class UpdatePlayerActivityResponse { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class ErrorDetails {
        public int ErrorCode;

        public string ErrorDescription;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class InstitutionMemberListItem { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class DeviceBackupGroupListItem { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class DeviceBackupGroupItemsListItem { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class SearchMyMediaListItem { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class ProjectTemplateCategoryListItem { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class ActivitySearchListItem { }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    public partial class DeviceVoiceListItem { }
}
