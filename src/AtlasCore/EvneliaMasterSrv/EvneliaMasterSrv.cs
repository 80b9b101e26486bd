namespace PelteMex.AtlasCore.EvneliaMasterSrv {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="EvneliaMasterSrvSoap", Namespace="http://www.symbolshare.example/Services/SymbolService.asmx")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InstitutionMemberListItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DeviceBackupGroupListItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DeviceBackupGroupItemsListItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SearchMyMediaListItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ProjectTemplateCategoryListItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ActivitySearchListItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DeviceVoiceListItem))]
    public class EvneliaMasterSrv : System.Web.Services.Protocols.SoapHttpClientProtocol {
        private System.Threading.SendOrPostCallback UpdateActivityTimeOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSessionOwnerDetailsOperationCompleted;
        
        private System.Threading.SendOrPostCallback CheckInOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetMyInstitutionMembersOperationCompleted;
        
        private System.Threading.SendOrPostCallback LogOutOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetInstitutionDetailsOperationCompleted;

        private System.Threading.SendOrPostCallback UpdateContentTitleSingleUserPermissionOperationCompleted;

        private System.Threading.SendOrPostCallback GetProjectVarsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSetupOptionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetSetupOptionsOperationCompleted;

        private System.Threading.SendOrPostCallback GetInflectedFormOperationCompleted;

        private System.Threading.SendOrPostCallback GetInflectedFormsOperationCompleted;

        private System.Threading.SendOrPostCallback GetInflectedWordPhraseOperationCompleted;

        private System.Threading.SendOrPostCallback IsKnownWordOperationCompleted;

        private System.Threading.SendOrPostCallback IsKnownWordsOperationCompleted;

        private System.Threading.SendOrPostCallback GetSpellingSuggestionsOperationCompleted;

        private System.Threading.SendOrPostCallback GetSymbolsFromTagOperationCompleted;

        private System.Threading.SendOrPostCallback GetExactSymbolsFromSearchOperationCompleted;

        private System.Threading.SendOrPostCallback GetExactSymbolFromSearchOperationCompleted;

        private System.Threading.SendOrPostCallback GetExactSymbolFromSearchListOperationCompleted;

        private System.Threading.SendOrPostCallback GetLemmasFromTagOperationCompleted;

        private System.Threading.SendOrPostCallback IsPartOfSpeechOperationCompleted;

        private System.Threading.SendOrPostCallback GetWordPredictionOperationCompleted;

        private System.Threading.SendOrPostCallback GetWordPredictionWithBestSymbolMatchOperationCompleted;

        private System.Threading.SendOrPostCallback GetTransformWordOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetUserDirectoryStructureOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetUserFilesForDirectoryOperationCompleted;
        
        private System.Threading.SendOrPostCallback StartActivityOperationCompleted;
        
        private System.Threading.SendOrPostCallback CheckIfUsersPasswordMatchesForGivenInstitutionMemberOperationCompleted;
        
        private System.Threading.SendOrPostCallback UserLoginOperationCompleted;
        
        private System.Threading.SendOrPostCallback InstitutionMemberLoginOperationCompleted;

        private System.Threading.SendOrPostCallback InstitutionMemberLoginPasswordSecureOperationCompleted;

        private System.Threading.SendOrPostCallback GetProjectOperationCompleted;
        
        private System.Threading.SendOrPostCallback SaveProjectOperationCompleted;
        
        private System.Threading.SendOrPostCallback SaveProjectAsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetProjectLatestChangesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetDeviceBackupGroupsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetDeviceBackupGroupDetailsOperationCompleted;
        
        private System.Threading.SendOrPostCallback CreateDeviceBackupGroupOperationCompleted;
        
        private System.Threading.SendOrPostCallback CreateDeviceBackupGroupV2OperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateContentTitleUserPermissionOperationCompleted;
        
        private System.Threading.SendOrPostCallback DoesNewDeviceSoftwareReleaseExistOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteDeviceBackupGroupOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteDeviceBackupGroupItemOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetDeviceMetadataOperationCompleted;
        
        private System.Threading.SendOrPostCallback SearchMyMediaOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetProjectThumbnailsOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteDeviceAttachmentsOperationCompleted;
        
        private System.Threading.SendOrPostCallback PublicActivitySearchOperationCompleted;
        
        private System.Threading.SendOrPostCallback ProcessPerformanceEventsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetDeviceVoiceListOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAssignmentsOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetSymbolateOverrideOperationCompleted;

        private System.Threading.SendOrPostCallback CreateErrorReportOperationCompleted;

        private bool useDefaultCredentialsSetExplicitly;
        
        public EvneliaMasterSrv() {
            this.Url = global::PelteMex.AtlasCore.Properties.Settings.Default.AtlasCore_EvneliaMasterSrv_EvneliaMasterSrv;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event UpdateActivityTimeCompletedEventHandler UpdateActivityTimeCompleted;
        
        public event GetSessionOwnerDetailsCompletedEventHandler GetSessionOwnerDetailsCompleted;
        
        public event CheckInCompletedEventHandler CheckInCompleted;
        
        public event GetMyInstitutionMembersCompletedEventHandler GetMyInstitutionMembersCompleted;
        
        public event LogOutCompletedEventHandler LogOutCompleted;
        
        public event GetInstitutionDetailsCompletedEventHandler GetInstitutionDetailsCompleted;

        public event UpdateContentTitleSingleUserPermissionCompletedEventHandler UpdateContentTitleSingleUserPermissionCompleted;

        public event GetProjectVarsCompletedEventHandler GetProjectVarsCompleted;
        
        public event GetSetupOptionsCompletedEventHandler GetSetupOptionsCompleted;
        
        public event SetSetupOptionsCompletedEventHandler SetSetupOptionsCompleted;

        public event GetInflectedFormCompletedEventHandler GetInflectedFormCompleted;

        public event GetInflectedFormsCompletedEventHandler GetInflectedFormsCompleted;

        public event GetInflectedWordPhraseCompletedEventHandler GetInflectedWordPhraseCompleted;

        public event IsKnownWordCompletedEventHandler IsKnownWordCompleted;

        public event IsKnownWordsCompletedEventHandler IsKnownWordsCompleted;

        public event GetSpellingSuggestionsCompletedEventHandler GetSpellingSuggestionsCompleted;

        public event GetSymbolsFromTagCompletedEventHandler GetSymbolsFromTagCompleted;

        public event GetExactSymbolsFromSearchCompletedEventHandler GetExactSymbolsFromSearchCompleted;

        public event GetExactSymbolFromSearchCompletedEventHandler GetExactSymbolFromSearchCompleted;

        public event GetExactSymbolFromSearchListCompletedEventHandler GetExactSymbolFromSearchListCompleted;

        public event GetLemmasFromTagCompletedEventHandler GetLemmasFromTagCompleted;

        public event IsPartOfSpeechCompletedEventHandler IsPartOfSpeechCompleted;

        public event GetWordPredictionCompletedEventHandler GetWordPredictionCompleted;

        public event GetWordPredictionWithBestSymbolMatchCompletedEventHandler GetWordPredictionWithBestSymbolMatchCompleted;

        public event GetTransformWordCompletedEventHandler GetTransformWordCompleted;
        
        public event GetUserDirectoryStructureCompletedEventHandler GetUserDirectoryStructureCompleted;
        
        public event GetUserFilesForDirectoryCompletedEventHandler GetUserFilesForDirectoryCompleted;
        
        public event StartActivityCompletedEventHandler StartActivityCompleted;
        
        public event CheckIfUsersPasswordMatchesForGivenInstitutionMemberCompletedEventHandler CheckIfUsersPasswordMatchesForGivenInstitutionMemberCompleted;
        
        public event UserLoginCompletedEventHandler UserLoginCompleted;
        
        public event InstitutionMemberLoginCompletedEventHandler InstitutionMemberLoginCompleted;

        public event InstitutionMemberLoginPasswordSecureCompletedEventHandler InstitutionMemberLoginPasswordSecureCompleted;

        public event GetProjectCompletedEventHandler GetProjectCompleted;
        
        public event SaveProjectCompletedEventHandler SaveProjectCompleted;
        
        public event SaveProjectAsCompletedEventHandler SaveProjectAsCompleted;
        
        public event GetProjectLatestChangesCompletedEventHandler GetProjectLatestChangesCompleted;
        
        public event GetDeviceBackupGroupsCompletedEventHandler GetDeviceBackupGroupsCompleted;
        
        public event GetDeviceBackupGroupDetailsCompletedEventHandler GetDeviceBackupGroupDetailsCompleted;
        
        public event CreateDeviceBackupGroupCompletedEventHandler CreateDeviceBackupGroupCompleted;
        
        public event CreateDeviceBackupGroupV2CompletedEventHandler CreateDeviceBackupGroupV2Completed;
        
        public event UpdateContentTitleUserPermissionCompletedEventHandler UpdateContentTitleUserPermissionCompleted;
        
        public event DoesNewDeviceSoftwareReleaseExistCompletedEventHandler DoesNewDeviceSoftwareReleaseExistCompleted;
        
        public event DeleteDeviceBackupGroupCompletedEventHandler DeleteDeviceBackupGroupCompleted;
        
        public event DeleteDeviceBackupGroupItemCompletedEventHandler DeleteDeviceBackupGroupItemCompleted;
        
        public event SetDeviceMetadataCompletedEventHandler SetDeviceMetadataCompleted;
        
        public event SearchMyMediaCompletedEventHandler SearchMyMediaCompleted;
        
        public event GetProjectThumbnailsCompletedEventHandler GetProjectThumbnailsCompleted;
        
        public event DeleteDeviceAttachmentsCompletedEventHandler DeleteDeviceAttachmentsCompleted;
        
        public event PublicActivitySearchCompletedEventHandler PublicActivitySearchCompleted;
        
        public event ProcessPerformanceEventsCompletedEventHandler ProcessPerformanceEventsCompleted;
        
        public event GetDeviceVoiceListCompletedEventHandler GetDeviceVoiceListCompleted;
        
        public event GetAssignmentsCompletedEventHandler GetAssignmentsCompleted;
        
        public event SetSymbolateOverrideCompletedEventHandler SetSymbolateOverrideCompleted;

        public event CreateErrorReportCompletedEventHandler CreateErrorReportCompleted;

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/UpdateActivityTime", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public UpdatePlayerActivityResponse UpdateActivityTime(string sessionId, long institutionMemberPerformanceStatId) {
            object[] results = this.Invoke("UpdateActivityTime", new object[] {
                        sessionId,
                        institutionMemberPerformanceStatId});
            return ((UpdatePlayerActivityResponse)(results[0]));
        }
        
        public void UpdateActivityTimeAsync(string sessionId, long institutionMemberPerformanceStatId) {
            this.UpdateActivityTimeAsync(sessionId, institutionMemberPerformanceStatId, null);
        }
        
        public void UpdateActivityTimeAsync(string sessionId, long institutionMemberPerformanceStatId, object userState) {
            if ((this.UpdateActivityTimeOperationCompleted == null)) {
                this.UpdateActivityTimeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateActivityTimeOperationCompleted);
            }
            this.InvokeAsync("UpdateActivityTime", new object[] {
                        sessionId,
                        institutionMemberPerformanceStatId}, this.UpdateActivityTimeOperationCompleted, userState);
        }
        
        private void OnUpdateActivityTimeOperationCompleted(object arg) {
            if ((this.UpdateActivityTimeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateActivityTimeCompleted(this, new UpdateActivityTimeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/GetSessionOwnerDetails", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerSessionOwnerDetailsResponse GetSessionOwnerDetails(string sessionId) {
            object[] results = this.Invoke("GetSessionOwnerDetails", new object[] {
                        sessionId});
            return ((GetPlayerSessionOwnerDetailsResponse)(results[0]));
        }
        
        public void GetSessionOwnerDetailsAsync(string sessionId) {
            this.GetSessionOwnerDetailsAsync(sessionId, null);
        }
        
        public void GetSessionOwnerDetailsAsync(string sessionId, object userState) {
            if ((this.GetSessionOwnerDetailsOperationCompleted == null)) {
                this.GetSessionOwnerDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSessionOwnerDetailsOperationCompleted);
            }
            this.InvokeAsync("GetSessionOwnerDetails", new object[] {
                        sessionId}, this.GetSessionOwnerDetailsOperationCompleted, userState);
        }
        
        private void OnGetSessionOwnerDetailsOperationCompleted(object arg) {
            if ((this.GetSessionOwnerDetailsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSessionOwnerDetailsCompleted(this, new GetSessionOwnerDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/CheckIn", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PlayerCheckinResponse CheckIn(string sessionId) {
            object[] results = this.Invoke("CheckIn", new object[] {
                        sessionId});
            return ((PlayerCheckinResponse)(results[0]));
        }
        
        public void CheckInAsync(string sessionId) {
            this.CheckInAsync(sessionId, null);
        }
        
        public void CheckInAsync(string sessionId, object userState) {
            if ((this.CheckInOperationCompleted == null)) {
                this.CheckInOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCheckInOperationCompleted);
            }
            this.InvokeAsync("CheckIn", new object[] {
                        sessionId}, this.CheckInOperationCompleted, userState);
        }
        
        private void OnCheckInOperationCompleted(object arg) {
            if ((this.CheckInCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CheckInCompleted(this, new CheckInCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/GetMyInstitutionMembers", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerMyInstitutionMembersResponse GetMyInstitutionMembers(string sessionId) {
            object[] results = this.Invoke("GetMyInstitutionMembers", new object[] {
                        sessionId});
            return ((GetPlayerMyInstitutionMembersResponse)(results[0]));
        }
        
        public void GetMyInstitutionMembersAsync(string sessionId) {
            this.GetMyInstitutionMembersAsync(sessionId, null);
        }
        
        public void GetMyInstitutionMembersAsync(string sessionId, object userState) {
            if ((this.GetMyInstitutionMembersOperationCompleted == null)) {
                this.GetMyInstitutionMembersOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetMyInstitutionMembersOperationCompleted);
            }
            this.InvokeAsync("GetMyInstitutionMembers", new object[] {
                        sessionId}, this.GetMyInstitutionMembersOperationCompleted, userState);
        }
        
        private void OnGetMyInstitutionMembersOperationCompleted(object arg) {
            if ((this.GetMyInstitutionMembersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetMyInstitutionMembersCompleted(this, new GetMyInstitutionMembersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/LogOut", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PlayerLogOutResponse LogOut(string sessionId) {
            object[] results = this.Invoke("LogOut", new object[] {
                        sessionId});
            return ((PlayerLogOutResponse)(results[0]));
        }
        
        public void LogOutAsync(string sessionId) {
            this.LogOutAsync(sessionId, null);
        }
        
        public void LogOutAsync(string sessionId, object userState) {
            if ((this.LogOutOperationCompleted == null)) {
                this.LogOutOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLogOutOperationCompleted);
            }
            this.InvokeAsync("LogOut", new object[] {
                        sessionId}, this.LogOutOperationCompleted, userState);
        }
        
        private void OnLogOutOperationCompleted(object arg) {
            if ((this.LogOutCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LogOutCompleted(this, new LogOutCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/GetInstitutionDetails", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerInstitutionDetailsResponse GetInstitutionDetails(string institutionCode) {
            object[] results = this.Invoke("GetInstitutionDetails", new object[] {
                        institutionCode});
            return ((GetPlayerInstitutionDetailsResponse)(results[0]));
        }
        
        public void GetInstitutionDetailsAsync(string institutionCode) {
            this.GetInstitutionDetailsAsync(institutionCode, null);
        }
        
        public void GetInstitutionDetailsAsync(string institutionCode, object userState) {
            if ((this.GetInstitutionDetailsOperationCompleted == null)) {
                this.GetInstitutionDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetInstitutionDetailsOperationCompleted);
            }
            this.InvokeAsync("GetInstitutionDetails", new object[] {
                        institutionCode}, this.GetInstitutionDetailsOperationCompleted, userState);
        }
        
        private void OnGetInstitutionDetailsOperationCompleted(object arg) {
            if ((this.GetInstitutionDetailsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetInstitutionDetailsCompleted(this, new GetInstitutionDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/UpdateContentTitleSingleUserPe" +
            "rmission", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerUpdateDeviceContentTitleUserPermissionResponse UpdateContentTitleSingleUserPermission(string sessionId, string deviceContentTitleIndentifier) {
            object[] results = this.Invoke("UpdateContentTitleSingleUserPermission", new object[] {
                        sessionId,
                        deviceContentTitleIndentifier});
            return ((GetPlayerUpdateDeviceContentTitleUserPermissionResponse)(results[0]));
        }

        public void UpdateContentTitleSingleUserPermissionAsync(string sessionId, string deviceContentTitleIndentifier) {
            this.UpdateContentTitleSingleUserPermissionAsync(sessionId, deviceContentTitleIndentifier, null);
        }
        
        public void UpdateContentTitleSingleUserPermissionAsync(string sessionId, string deviceContentTitleIndentifier, object userState) {
            if ((this.UpdateContentTitleSingleUserPermissionOperationCompleted == null)) {
                this.UpdateContentTitleSingleUserPermissionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateContentTitleSingleUserPermissionOperationCompleted);
            }
            this.InvokeAsync("UpdateContentTitleSingleUserPermission", new object[] {
                        sessionId,
                        deviceContentTitleIndentifier}, this.UpdateContentTitleSingleUserPermissionOperationCompleted, userState);
        }
        
        private void OnUpdateContentTitleSingleUserPermissionOperationCompleted(object arg) {
            if ((this.UpdateContentTitleSingleUserPermissionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateContentTitleSingleUserPermissionCompleted(this, new UpdateContentTitleSingleUserPermissionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/GetProjectVars", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerProjectVarsResponse GetProjectVars(long fileId, string sessionId) {
            object[] results = this.Invoke("GetProjectVars", new object[] {
                        fileId,
                        sessionId});
            return ((GetPlayerProjectVarsResponse)(results[0]));
        }
        
        public void GetProjectVarsAsync(long fileId, string sessionId) {
            this.GetProjectVarsAsync(fileId, sessionId, null);
        }
        
        public void GetProjectVarsAsync(long fileId, string sessionId, object userState) {
            if ((this.GetProjectVarsOperationCompleted == null)) {
                this.GetProjectVarsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetProjectVarsOperationCompleted);
            }
            this.InvokeAsync("GetProjectVars", new object[] {
                        fileId,
                        sessionId}, this.GetProjectVarsOperationCompleted, userState);
        }
        
        private void OnGetProjectVarsOperationCompleted(object arg) {
            if ((this.GetProjectVarsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetProjectVarsCompleted(this, new GetProjectVarsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/GetSetupOptions", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerSetupOptionsReponse GetSetupOptions(string sessionId, long institutionMemberId) {
            object[] results = this.Invoke("GetSetupOptions", new object[] {
                        sessionId,
                        institutionMemberId});
            return ((GetPlayerSetupOptionsReponse)(results[0]));
        }
        
        public void GetSetupOptionsAsync(string sessionId, long institutionMemberId) {
            this.GetSetupOptionsAsync(sessionId, institutionMemberId, null);
        }
        
        public void GetSetupOptionsAsync(string sessionId, long institutionMemberId, object userState) {
            if ((this.GetSetupOptionsOperationCompleted == null)) {
                this.GetSetupOptionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSetupOptionsOperationCompleted);
            }
            this.InvokeAsync("GetSetupOptions", new object[] {
                        sessionId,
                        institutionMemberId}, this.GetSetupOptionsOperationCompleted, userState);
        }
        
        private void OnGetSetupOptionsOperationCompleted(object arg) {
            if ((this.GetSetupOptionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSetupOptionsCompleted(this, new GetSetupOptionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/SetSetupOptions", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SetPlayerSetupOptionsReponse SetSetupOptions(string sessionId, long institutionMemberId, string playerSetupOptions) {
            object[] results = this.Invoke("SetSetupOptions", new object[] {
                        sessionId,
                        institutionMemberId,
                        playerSetupOptions});
            return ((SetPlayerSetupOptionsReponse)(results[0]));
        }
        
        public void SetSetupOptionsAsync(string sessionId, long institutionMemberId, string playerSetupOptions) {
            this.SetSetupOptionsAsync(sessionId, institutionMemberId, playerSetupOptions, null);
        }
        
        public void SetSetupOptionsAsync(string sessionId, long institutionMemberId, string playerSetupOptions, object userState) {
            if ((this.SetSetupOptionsOperationCompleted == null)) {
                this.SetSetupOptionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetSetupOptionsOperationCompleted);
            }
            this.InvokeAsync("SetSetupOptions", new object[] {
                        sessionId,
                        institutionMemberId,
                        playerSetupOptions}, this.SetSetupOptionsOperationCompleted, userState);
        }
        
        private void OnSetSetupOptionsOperationCompleted(object arg) {
            if ((this.SetSetupOptionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetSetupOptionsCompleted(this, new SetSetupOptionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/GetInflectedForm", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerInflectedFormResponse GetInflectedForm(string word, string targetPos, bool usePhraseInflectionFallback, string isoLanguageName) {
            object[] results = this.Invoke("GetInflectedForm", new object[] {
                        word,
                        targetPos,
                        usePhraseInflectionFallback,
                        isoLanguageName});
            return ((GetPlayerInflectedFormResponse)(results[0]));
        }
        
        public void GetInflectedFormAsync(string word, string targetPos, bool usePhraseInflectionFallback, string isoLanguageName) {
            this.GetInflectedFormAsync(word, targetPos, usePhraseInflectionFallback, isoLanguageName, null);
        }
        
        public void GetInflectedFormAsync(string word, string targetPos, bool usePhraseInflectionFallback, string isoLanguageName, object userState) {
            if ((this.GetInflectedFormOperationCompleted == null)) {
                this.GetInflectedFormOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetInflectedFormOperationCompleted);
            }
            this.InvokeAsync("GetInflectedForm", new object[] {
                        word,
                        targetPos,
                        usePhraseInflectionFallback,
                        isoLanguageName}, this.GetInflectedFormOperationCompleted, userState);
        }
        
        private void OnGetInflectedFormOperationCompleted(object arg) {
            if ((this.GetInflectedFormCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetInflectedFormCompleted(this, new GetInflectedFormCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/GetInflectedForms", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerInflectedFormsResponse GetInflectedForms(string word, string isoLanguageName) {
            object[] results = this.Invoke("GetInflectedForms", new object[] {
                        word,
                        isoLanguageName});
            return ((GetPlayerInflectedFormsResponse)(results[0]));
        }
        
        public void GetInflectedFormsAsync(string word, string isoLanguageName) {
            this.GetInflectedFormsAsync(word, isoLanguageName, null);
        }
        
        public void GetInflectedFormsAsync(string word, string isoLanguageName, object userState) {
            if ((this.GetInflectedFormsOperationCompleted == null)) {
                this.GetInflectedFormsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetInflectedFormsOperationCompleted);
            }
            this.InvokeAsync("GetInflectedForms", new object[] {
                        word,
                        isoLanguageName}, this.GetInflectedFormsOperationCompleted, userState);
        }
        
        private void OnGetInflectedFormsOperationCompleted(object arg) {
            if ((this.GetInflectedFormsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetInflectedFormsCompleted(this, new GetInflectedFormsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/GetInflectedWordPhrase", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerInflectedWordPhraseResponse GetInflectedWordPhrase(string wordPharse, string targetPos) {
            object[] results = this.Invoke("GetInflectedWordPhrase", new object[] {
                        wordPharse,
                        targetPos});
            return ((GetPlayerInflectedWordPhraseResponse)(results[0]));
        }
        
        public void GetInflectedWordPhraseAsync(string wordPharse, string targetPos) {
            this.GetInflectedWordPhraseAsync(wordPharse, targetPos, null);
        }
        
        public void GetInflectedWordPhraseAsync(string wordPharse, string targetPos, object userState) {
            if ((this.GetInflectedWordPhraseOperationCompleted == null)) {
                this.GetInflectedWordPhraseOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetInflectedWordPhraseOperationCompleted);
            }
            this.InvokeAsync("GetInflectedWordPhrase", new object[] {
                        wordPharse,
                        targetPos}, this.GetInflectedWordPhraseOperationCompleted, userState);
        }
        
        private void OnGetInflectedWordPhraseOperationCompleted(object arg) {
            if ((this.GetInflectedWordPhraseCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetInflectedWordPhraseCompleted(this, new GetInflectedWordPhraseCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/IsKnownWord", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerIsKnownWordResponse IsKnownWord(string word, bool alsoCheckWithoutCapitalization, string isoLanguageName) {
            object[] results = this.Invoke("IsKnownWord", new object[] {
                        word,
                        alsoCheckWithoutCapitalization,
                        isoLanguageName});
            return ((GetPlayerIsKnownWordResponse)(results[0]));
        }
        
        public void IsKnownWordAsync(string word, bool alsoCheckWithoutCapitalization, string isoLanguageName) {
            this.IsKnownWordAsync(word, alsoCheckWithoutCapitalization, isoLanguageName, null);
        }
        
        public void IsKnownWordAsync(string word, bool alsoCheckWithoutCapitalization, string isoLanguageName, object userState) {
            if ((this.IsKnownWordOperationCompleted == null)) {
                this.IsKnownWordOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIsKnownWordOperationCompleted);
            }
            this.InvokeAsync("IsKnownWord", new object[] {
                        word,
                        alsoCheckWithoutCapitalization,
                        isoLanguageName}, this.IsKnownWordOperationCompleted, userState);
        }
        
        private void OnIsKnownWordOperationCompleted(object arg) {
            if ((this.IsKnownWordCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.IsKnownWordCompleted(this, new IsKnownWordCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/IsKnownWords", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerIsKnownWordsResponse IsKnownWords(string[] words, bool alsoCheckWithoutCapitalization, string isoLanguageName) {
            object[] results = this.Invoke("IsKnownWords", new object[] {
                        words,
                        alsoCheckWithoutCapitalization,
                        isoLanguageName});
            return ((GetPlayerIsKnownWordsResponse)(results[0]));
        }
        
        public void IsKnownWordsAsync(string[] words, bool alsoCheckWithoutCapitalization, string isoLanguageName) {
            this.IsKnownWordsAsync(words, alsoCheckWithoutCapitalization, isoLanguageName, null);
        }
        
        public void IsKnownWordsAsync(string[] words, bool alsoCheckWithoutCapitalization, string isoLanguageName, object userState) {
            if ((this.IsKnownWordsOperationCompleted == null)) {
                this.IsKnownWordsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIsKnownWordsOperationCompleted);
            }
            this.InvokeAsync("IsKnownWords", new object[] {
                        words,
                        alsoCheckWithoutCapitalization,
                        isoLanguageName}, this.IsKnownWordsOperationCompleted, userState);
        }
        
        private void OnIsKnownWordsOperationCompleted(object arg) {
            if ((this.IsKnownWordsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.IsKnownWordsCompleted(this, new IsKnownWordsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/GetSpellingSuggestions", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerSpellingSuggestionsResponse GetSpellingSuggestions(string word, int maxDistance, bool alsoCheckWithoutCapitalization, string isoLanguageName) {
            object[] results = this.Invoke("GetSpellingSuggestions", new object[] {
                        word,
                        maxDistance,
                        alsoCheckWithoutCapitalization,
                        isoLanguageName});
            return ((GetPlayerSpellingSuggestionsResponse)(results[0]));
        }
        
        public void GetSpellingSuggestionsAsync(string word, int maxDistance, bool alsoCheckWithoutCapitalization, string isoLanguageName) {
            this.GetSpellingSuggestionsAsync(word, maxDistance, alsoCheckWithoutCapitalization, isoLanguageName, null);
        }
        
        public void GetSpellingSuggestionsAsync(string word, int maxDistance, bool alsoCheckWithoutCapitalization, string isoLanguageName, object userState) {
            if ((this.GetSpellingSuggestionsOperationCompleted == null)) {
                this.GetSpellingSuggestionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSpellingSuggestionsOperationCompleted);
            }
            this.InvokeAsync("GetSpellingSuggestions", new object[] {
                        word,
                        maxDistance,
                        alsoCheckWithoutCapitalization,
                        isoLanguageName}, this.GetSpellingSuggestionsOperationCompleted, userState);
        }
        
        private void OnGetSpellingSuggestionsOperationCompleted(object arg) {
            if ((this.GetSpellingSuggestionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSpellingSuggestionsCompleted(this, new GetSpellingSuggestionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/GetSymbolsFromTag", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerSymbolsFromTagResponse GetSymbolsFromTag(string tagName, string libraryInfo, string extraLibraryInfo, string styleInfo, string orderInfo, bool includeExplicit, bool includeMature, string isoLanguage, bool includeTags, string sessionId) {
            object[] results = this.Invoke("GetSymbolsFromTag", new object[] {
                        tagName,
                        libraryInfo,
                        extraLibraryInfo,
                        styleInfo,
                        orderInfo,
                        includeExplicit,
                        includeMature,
                        isoLanguage,
                        includeTags,
                        sessionId});
            return ((GetPlayerSymbolsFromTagResponse)(results[0]));
        }
        
        public void GetSymbolsFromTagAsync(string tagName, string libraryInfo, string extraLibraryInfo, string styleInfo, string orderInfo, bool includeExplicit, bool includeMature, string isoLanguage, bool includeTags, string sessionId) {
            this.GetSymbolsFromTagAsync(tagName, libraryInfo, extraLibraryInfo, styleInfo, orderInfo, includeExplicit, includeMature, isoLanguage, includeTags, sessionId, null);
        }
        
        public void GetSymbolsFromTagAsync(string tagName, string libraryInfo, string extraLibraryInfo, string styleInfo, string orderInfo, bool includeExplicit, bool includeMature, string isoLanguage, bool includeTags, string sessionId, object userState) {
            if ((this.GetSymbolsFromTagOperationCompleted == null)) {
                this.GetSymbolsFromTagOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSymbolsFromTagOperationCompleted);
            }
            this.InvokeAsync("GetSymbolsFromTag", new object[] {
                        tagName,
                        libraryInfo,
                        extraLibraryInfo,
                        styleInfo,
                        orderInfo,
                        includeExplicit,
                        includeMature,
                        isoLanguage,
                        includeTags,
                        sessionId}, this.GetSymbolsFromTagOperationCompleted, userState);
        }
        
        private void OnGetSymbolsFromTagOperationCompleted(object arg) {
            if ((this.GetSymbolsFromTagCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSymbolsFromTagCompleted(this, new GetSymbolsFromTagCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/GetExactSymbolsFromSearch", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerExactSymbolsFromSearchResponse GetExactSymbolsFromSearch(string word, bool exactMatch, string libraryInfo, string extraLibraryInfo, string styleInfo, string orderInfo, bool includeExplicit, bool includeMature, string isoLanguageName, bool includeTags, string sessionId) {
            object[] results = this.Invoke("GetExactSymbolsFromSearch", new object[] {
                        word,
                        exactMatch,
                        libraryInfo,
                        extraLibraryInfo,
                        styleInfo,
                        orderInfo,
                        includeExplicit,
                        includeMature,
                        isoLanguageName,
                        includeTags,
                        sessionId});
            return ((GetPlayerExactSymbolsFromSearchResponse)(results[0]));
        }
        
        public void GetExactSymbolsFromSearchAsync(string word, bool exactMatch, string libraryInfo, string extraLibraryInfo, string styleInfo, string orderInfo, bool includeExplicit, bool includeMature, string isoLanguageName, bool includeTags, string sessionId) {
            this.GetExactSymbolsFromSearchAsync(word, exactMatch, libraryInfo, extraLibraryInfo, styleInfo, orderInfo, includeExplicit, includeMature, isoLanguageName, includeTags, sessionId, null);
        }
        
        public void GetExactSymbolsFromSearchAsync(string word, bool exactMatch, string libraryInfo, string extraLibraryInfo, string styleInfo, string orderInfo, bool includeExplicit, bool includeMature, string isoLanguageName, bool includeTags, string sessionId, object userState) {
            if ((this.GetExactSymbolsFromSearchOperationCompleted == null)) {
                this.GetExactSymbolsFromSearchOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetExactSymbolsFromSearchOperationCompleted);
            }
            this.InvokeAsync("GetExactSymbolsFromSearch", new object[] {
                        word,
                        exactMatch,
                        libraryInfo,
                        extraLibraryInfo,
                        styleInfo,
                        orderInfo,
                        includeExplicit,
                        includeMature,
                        isoLanguageName,
                        includeTags,
                        sessionId}, this.GetExactSymbolsFromSearchOperationCompleted, userState);
        }
        
        private void OnGetExactSymbolsFromSearchOperationCompleted(object arg) {
            if ((this.GetExactSymbolsFromSearchCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetExactSymbolsFromSearchCompleted(this, new GetExactSymbolsFromSearchCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/GetExactSymbolFromSearch", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerExactSymbolFromSearchResponse GetExactSymbolFromSearch(string word, string[] wordList, int symbolateTypeIn, string libraryInfo, string extraLibraryInfo, string styleInfo, string orderInfo, bool includeExplicit, bool includeMature, string isoLanguageName, bool includeTags, string sessionId) {
            object[] results = this.Invoke("GetExactSymbolFromSearch", new object[] {
                        word,
                        wordList,
                        symbolateTypeIn,
                        libraryInfo,
                        extraLibraryInfo,
                        styleInfo,
                        orderInfo,
                        includeExplicit,
                        includeMature,
                        isoLanguageName,
                        includeTags,
                        sessionId});
            return ((GetPlayerExactSymbolFromSearchResponse)(results[0]));
        }
        
        public void GetExactSymbolFromSearchAsync(string word, string[] wordList, int symbolateTypeIn, string libraryInfo, string extraLibraryInfo, string styleInfo, string orderInfo, bool includeExplicit, bool includeMature, string isoLanguageName, bool includeTags, string sessionId) {
            this.GetExactSymbolFromSearchAsync(word, wordList, symbolateTypeIn, libraryInfo, extraLibraryInfo, styleInfo, orderInfo, includeExplicit, includeMature, isoLanguageName, includeTags, sessionId, null);
        }
        
        public void GetExactSymbolFromSearchAsync(string word, string[] wordList, int symbolateTypeIn, string libraryInfo, string extraLibraryInfo, string styleInfo, string orderInfo, bool includeExplicit, bool includeMature, string isoLanguageName, bool includeTags, string sessionId, object userState) {
            if ((this.GetExactSymbolFromSearchOperationCompleted == null)) {
                this.GetExactSymbolFromSearchOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetExactSymbolFromSearchOperationCompleted);
            }
            this.InvokeAsync("GetExactSymbolFromSearch", new object[] {
                        word,
                        wordList,
                        symbolateTypeIn,
                        libraryInfo,
                        extraLibraryInfo,
                        styleInfo,
                        orderInfo,
                        includeExplicit,
                        includeMature,
                        isoLanguageName,
                        includeTags,
                        sessionId}, this.GetExactSymbolFromSearchOperationCompleted, userState);
        }
        
        private void OnGetExactSymbolFromSearchOperationCompleted(object arg) {
            if ((this.GetExactSymbolFromSearchCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetExactSymbolFromSearchCompleted(this, new GetExactSymbolFromSearchCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/GetExactSymbolFromSearchList", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerExactSymbolFromSearchListResponse GetExactSymbolFromSearchList(string[] words, string[] wordList, int symbolateTypeIn, string libraryInfo, string extraLibraryInfo, string styleInfo, string orderInfo, bool includeExplicit, bool includeMature, string isoLanguageName, bool includeTags, string sessionId) {
            object[] results = this.Invoke("GetExactSymbolFromSearchList", new object[] {
                        words,
                        wordList,
                        symbolateTypeIn,
                        libraryInfo,
                        extraLibraryInfo,
                        styleInfo,
                        orderInfo,
                        includeExplicit,
                        includeMature,
                        isoLanguageName,
                        includeTags,
                        sessionId});
            return ((GetPlayerExactSymbolFromSearchListResponse)(results[0]));
        }
        
        public void GetExactSymbolFromSearchListAsync(string[] words, string[] wordList, int symbolateTypeIn, string libraryInfo, string extraLibraryInfo, string styleInfo, string orderInfo, bool includeExplicit, bool includeMature, string isoLanguageName, bool includeTags, string sessionId) {
            this.GetExactSymbolFromSearchListAsync(words, wordList, symbolateTypeIn, libraryInfo, extraLibraryInfo, styleInfo, orderInfo, includeExplicit, includeMature, isoLanguageName, includeTags, sessionId, null);
        }
        
        public void GetExactSymbolFromSearchListAsync(string[] words, string[] wordList, int symbolateTypeIn, string libraryInfo, string extraLibraryInfo, string styleInfo, string orderInfo, bool includeExplicit, bool includeMature, string isoLanguageName, bool includeTags, string sessionId, object userState) {
            if ((this.GetExactSymbolFromSearchListOperationCompleted == null)) {
                this.GetExactSymbolFromSearchListOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetExactSymbolFromSearchListOperationCompleted);
            }
            this.InvokeAsync("GetExactSymbolFromSearchList", new object[] {
                        words,
                        wordList,
                        symbolateTypeIn,
                        libraryInfo,
                        extraLibraryInfo,
                        styleInfo,
                        orderInfo,
                        includeExplicit,
                        includeMature,
                        isoLanguageName,
                        includeTags,
                        sessionId}, this.GetExactSymbolFromSearchListOperationCompleted, userState);
        }
        
        private void OnGetExactSymbolFromSearchListOperationCompleted(object arg) {
            if ((this.GetExactSymbolFromSearchListCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetExactSymbolFromSearchListCompleted(this, new GetExactSymbolFromSearchListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/GetLemmasFromTag", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerLemmasFromTagResponse GetLemmasFromTag(string tagName, string isoLanguageName) {
            object[] results = this.Invoke("GetLemmasFromTag", new object[] {
                        tagName,
                        isoLanguageName});
            return ((GetPlayerLemmasFromTagResponse)(results[0]));
        }
        
        public void GetLemmasFromTagAsync(string tagName, string isoLanguageName) {
            this.GetLemmasFromTagAsync(tagName, isoLanguageName, null);
        }
        
        public void GetLemmasFromTagAsync(string tagName, string isoLanguageName, object userState) {
            if ((this.GetLemmasFromTagOperationCompleted == null)) {
                this.GetLemmasFromTagOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetLemmasFromTagOperationCompleted);
            }
            this.InvokeAsync("GetLemmasFromTag", new object[] {
                        tagName,
                        isoLanguageName}, this.GetLemmasFromTagOperationCompleted, userState);
        }
        
        private void OnGetLemmasFromTagOperationCompleted(object arg) {
            if ((this.GetLemmasFromTagCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetLemmasFromTagCompleted(this, new GetLemmasFromTagCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/IsPartOfSpeech", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerIsPartOfSpeechResponse IsPartOfSpeech(string word, string pos, bool alsoCheckWithoutCapitalization, string isoLanguageName) {
            object[] results = this.Invoke("IsPartOfSpeech", new object[] {
                        word,
                        pos,
                        alsoCheckWithoutCapitalization,
                        isoLanguageName});
            return ((GetPlayerIsPartOfSpeechResponse)(results[0]));
        }
        
        public void IsPartOfSpeechAsync(string word, string pos, bool alsoCheckWithoutCapitalization, string isoLanguageName) {
            this.IsPartOfSpeechAsync(word, pos, alsoCheckWithoutCapitalization, isoLanguageName, null);
        }
        
        public void IsPartOfSpeechAsync(string word, string pos, bool alsoCheckWithoutCapitalization, string isoLanguageName, object userState) {
            if ((this.IsPartOfSpeechOperationCompleted == null)) {
                this.IsPartOfSpeechOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIsPartOfSpeechOperationCompleted);
            }
            this.InvokeAsync("IsPartOfSpeech", new object[] {
                        word,
                        pos,
                        alsoCheckWithoutCapitalization,
                        isoLanguageName}, this.IsPartOfSpeechOperationCompleted, userState);
        }
        
        private void OnIsPartOfSpeechOperationCompleted(object arg) {
            if ((this.IsPartOfSpeechCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.IsPartOfSpeechCompleted(this, new IsPartOfSpeechCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/GetWordPrediction", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerWordPredictionResponse GetWordPrediction(string context) {
            object[] results = this.Invoke("GetWordPrediction", new object[] {
                        context});
            return ((GetPlayerWordPredictionResponse)(results[0]));
        }
        
        public void GetWordPredictionAsync(string context) {
            this.GetWordPredictionAsync(context, null);
        }
        
        public void GetWordPredictionAsync(string context, object userState) {
            if ((this.GetWordPredictionOperationCompleted == null)) {
                this.GetWordPredictionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetWordPredictionOperationCompleted);
            }
            this.InvokeAsync("GetWordPrediction", new object[] {
                        context}, this.GetWordPredictionOperationCompleted, userState);
        }
        
        private void OnGetWordPredictionOperationCompleted(object arg) {
            if ((this.GetWordPredictionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetWordPredictionCompleted(this, new GetWordPredictionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/GetWordPredictionWithBestS" +
            "ymbolMatch", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerWordPredictionWithBestSymbolMatchResponse GetWordPredictionWithBestSymbolMatch(string context, int numberOfPredictionsToGetSymbolFor, string libraryInfo, string extraLibraryInfo, string styleInfo, string orderInfo, bool includeExplicit, bool includeMature, string isoLanguageName, bool includeTags) {
            object[] results = this.Invoke("GetWordPredictionWithBestSymbolMatch", new object[] {
                        context,
                        numberOfPredictionsToGetSymbolFor,
                        libraryInfo,
                        extraLibraryInfo,
                        styleInfo,
                        orderInfo,
                        includeExplicit,
                        includeMature,
                        isoLanguageName,
                        includeTags});
            return ((GetPlayerWordPredictionWithBestSymbolMatchResponse)(results[0]));
        }
        
        public void GetWordPredictionWithBestSymbolMatchAsync(string context, int numberOfPredictionsToGetSymbolFor, string libraryInfo, string extraLibraryInfo, string styleInfo, string orderInfo, bool includeExplicit, bool includeMature, string isoLanguageName, bool includeTags) {
            this.GetWordPredictionWithBestSymbolMatchAsync(context, numberOfPredictionsToGetSymbolFor, libraryInfo, extraLibraryInfo, styleInfo, orderInfo, includeExplicit, includeMature, isoLanguageName, includeTags, null);
        }
        
        public void GetWordPredictionWithBestSymbolMatchAsync(string context, int numberOfPredictionsToGetSymbolFor, string libraryInfo, string extraLibraryInfo, string styleInfo, string orderInfo, bool includeExplicit, bool includeMature, string isoLanguageName, bool includeTags, object userState) {
            if ((this.GetWordPredictionWithBestSymbolMatchOperationCompleted == null)) {
                this.GetWordPredictionWithBestSymbolMatchOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetWordPredictionWithBestSymbolMatchOperationCompleted);
            }
            this.InvokeAsync("GetWordPredictionWithBestSymbolMatch", new object[] {
                        context,
                        numberOfPredictionsToGetSymbolFor,
                        libraryInfo,
                        extraLibraryInfo,
                        styleInfo,
                        orderInfo,
                        includeExplicit,
                        includeMature,
                        isoLanguageName,
                        includeTags}, this.GetWordPredictionWithBestSymbolMatchOperationCompleted, userState);
        }
        
        private void OnGetWordPredictionWithBestSymbolMatchOperationCompleted(object arg) {
            if ((this.GetWordPredictionWithBestSymbolMatchCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetWordPredictionWithBestSymbolMatchCompleted(this, new GetWordPredictionWithBestSymbolMatchCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/GetTransformWord", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerTransformWordResponse GetTransformWord(string word, string targetPos) {
            object[] results = this.Invoke("GetTransformWord", new object[] {
                        word,
                        targetPos});
            return ((GetPlayerTransformWordResponse)(results[0]));
        }
        
        public void GetTransformWordAsync(string word, string targetPos) {
            this.GetTransformWordAsync(word, targetPos, null);
        }
        
        public void GetTransformWordAsync(string word, string targetPos, object userState) {
            if ((this.GetTransformWordOperationCompleted == null)) {
                this.GetTransformWordOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetTransformWordOperationCompleted);
            }
            this.InvokeAsync("GetTransformWord", new object[] {
                        word,
                        targetPos}, this.GetTransformWordOperationCompleted, userState);
        }
        
        private void OnGetTransformWordOperationCompleted(object arg) {
            if ((this.GetTransformWordCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetTransformWordCompleted(this, new GetTransformWordCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/GetUserDirectoryStructure", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerUserFileDirectoryStructureResponse GetUserDirectoryStructure(string sessionId) {
            object[] results = this.Invoke("GetUserDirectoryStructure", new object[] {
                        sessionId});
            return ((GetPlayerUserFileDirectoryStructureResponse)(results[0]));
        }
        
        public void GetUserDirectoryStructureAsync(string sessionId) {
            this.GetUserDirectoryStructureAsync(sessionId, null);
        }
        
        public void GetUserDirectoryStructureAsync(string sessionId, object userState) {
            if ((this.GetUserDirectoryStructureOperationCompleted == null)) {
                this.GetUserDirectoryStructureOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetUserDirectoryStructureOperationCompleted);
            }
            this.InvokeAsync("GetUserDirectoryStructure", new object[] {
                        sessionId}, this.GetUserDirectoryStructureOperationCompleted, userState);
        }
        
        private void OnGetUserDirectoryStructureOperationCompleted(object arg) {
            if ((this.GetUserDirectoryStructureCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetUserDirectoryStructureCompleted(this, new GetUserDirectoryStructureCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/GetUserFilesForDirectory", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerUserFilesForDirectoryResponse GetUserFilesForDirectory(string sessionId, string path) {
            object[] results = this.Invoke("GetUserFilesForDirectory", new object[] {
                        sessionId,
                        path});
            return ((GetPlayerUserFilesForDirectoryResponse)(results[0]));
        }
        
        public void GetUserFilesForDirectoryAsync(string sessionId, string path) {
            this.GetUserFilesForDirectoryAsync(sessionId, path, null);
        }
        
        public void GetUserFilesForDirectoryAsync(string sessionId, string path, object userState) {
            if ((this.GetUserFilesForDirectoryOperationCompleted == null)) {
                this.GetUserFilesForDirectoryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetUserFilesForDirectoryOperationCompleted);
            }
            this.InvokeAsync("GetUserFilesForDirectory", new object[] {
                        sessionId,
                        path}, this.GetUserFilesForDirectoryOperationCompleted, userState);
        }
        
        private void OnGetUserFilesForDirectoryOperationCompleted(object arg) {
            if ((this.GetUserFilesForDirectoryCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetUserFilesForDirectoryCompleted(this, new GetUserFilesForDirectoryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/StartActivity", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public StartPlayerActivityResponse StartActivity(string sessionId, long institutionMemberId, long fileId) {
            object[] results = this.Invoke("StartActivity", new object[] {
                        sessionId,
                        institutionMemberId,
                        fileId});
            return ((StartPlayerActivityResponse)(results[0]));
        }
        
        public void StartActivityAsync(string sessionId, long institutionMemberId, long fileId) {
            this.StartActivityAsync(sessionId, institutionMemberId, fileId, null);
        }
        
        public void StartActivityAsync(string sessionId, long institutionMemberId, long fileId, object userState) {
            if ((this.StartActivityOperationCompleted == null)) {
                this.StartActivityOperationCompleted = new System.Threading.SendOrPostCallback(this.OnStartActivityOperationCompleted);
            }
            this.InvokeAsync("StartActivity", new object[] {
                        sessionId,
                        institutionMemberId,
                        fileId}, this.StartActivityOperationCompleted, userState);
        }
        
        private void OnStartActivityOperationCompleted(object arg) {
            if ((this.StartActivityCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.StartActivityCompleted(this, new StartActivityCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/CheckIfUsersPasswordMatche" +
            "sForGivenInstitutionMember", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CheckPlayerIfUsersPasswordMatchesForGivenInstitutionMemberResponse CheckIfUsersPasswordMatchesForGivenInstitutionMember(string sessionId, string password) {
            object[] results = this.Invoke("CheckIfUsersPasswordMatchesForGivenInstitutionMember", new object[] {
                        sessionId,
                        password});
            return ((CheckPlayerIfUsersPasswordMatchesForGivenInstitutionMemberResponse)(results[0]));
        }
        
        public void CheckIfUsersPasswordMatchesForGivenInstitutionMemberAsync(string sessionId, string password) {
            this.CheckIfUsersPasswordMatchesForGivenInstitutionMemberAsync(sessionId, password, null);
        }
        
        public void CheckIfUsersPasswordMatchesForGivenInstitutionMemberAsync(string sessionId, string password, object userState) {
            if ((this.CheckIfUsersPasswordMatchesForGivenInstitutionMemberOperationCompleted == null)) {
                this.CheckIfUsersPasswordMatchesForGivenInstitutionMemberOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCheckIfUsersPasswordMatchesForGivenInstitutionMemberOperationCompleted);
            }
            this.InvokeAsync("CheckIfUsersPasswordMatchesForGivenInstitutionMember", new object[] {
                        sessionId,
                        password}, this.CheckIfUsersPasswordMatchesForGivenInstitutionMemberOperationCompleted, userState);
        }
        
        private void OnCheckIfUsersPasswordMatchesForGivenInstitutionMemberOperationCompleted(object arg) {
            if ((this.CheckIfUsersPasswordMatchesForGivenInstitutionMemberCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CheckIfUsersPasswordMatchesForGivenInstitutionMemberCompleted(this, new CheckIfUsersPasswordMatchesForGivenInstitutionMemberCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/UserLogin", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LoginResponse UserLogin(string username, string password, long institutionId, bool createSession) {
            object[] results = this.Invoke("UserLogin", new object[] {
                        username,
                        password,
                        institutionId,
                        createSession});
            return ((LoginResponse)(results[0]));
        }
        
        public void UserLoginAsync(string username, string password, long institutionId, bool createSession) {
            this.UserLoginAsync(username, password, institutionId, createSession, null);
        }
        
        public void UserLoginAsync(string username, string password, long institutionId, bool createSession, object userState) {
            if ((this.UserLoginOperationCompleted == null)) {
                this.UserLoginOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUserLoginOperationCompleted);
            }
            this.InvokeAsync("UserLogin", new object[] {
                        username,
                        password,
                        institutionId,
                        createSession}, this.UserLoginOperationCompleted, userState);
        }
        
        private void OnUserLoginOperationCompleted(object arg) {
            if ((this.UserLoginCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UserLoginCompleted(this, new UserLoginCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/InstitutionMemberLogin", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LoginResponse InstitutionMemberLogin(string username, string password, long institutionId, string deviceTypeName, string deviceSerialNumber) {
            object[] results = this.Invoke("InstitutionMemberLogin", new object[] {
                        username,
                        password,
                        institutionId,
                        deviceTypeName,
                        deviceSerialNumber});
            return ((LoginResponse)(results[0]));
        }
        
        public void InstitutionMemberLoginAsync(string username, string password, long institutionId, string deviceTypeName, string deviceSerialNumber) {
            this.InstitutionMemberLoginAsync(username, password, institutionId, deviceTypeName, deviceSerialNumber, null);
        }
        
        public void InstitutionMemberLoginAsync(string username, string password, long institutionId, string deviceTypeName, string deviceSerialNumber, object userState) {
            if ((this.InstitutionMemberLoginOperationCompleted == null)) {
                this.InstitutionMemberLoginOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInstitutionMemberLoginOperationCompleted);
            }
            this.InvokeAsync("InstitutionMemberLogin", new object[] {
                        username,
                        password,
                        institutionId,
                        deviceTypeName,
                        deviceSerialNumber}, this.InstitutionMemberLoginOperationCompleted, userState);
        }
        
        private void OnInstitutionMemberLoginOperationCompleted(object arg) {
            if ((this.InstitutionMemberLoginCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.InstitutionMemberLoginCompleted(this, new InstitutionMemberLoginCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/InstitutionMemberLoginPassw" +
            "ordSecure", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LoginResponse InstitutionMemberLoginPasswordSecure(string username, string password, long institutionId, string deviceTypeName, string deviceSerialNumber) {
            object[] results = this.Invoke("InstitutionMemberLoginPasswordSecure", new object[] {
                        username,
                        password,
                        institutionId,
                        deviceTypeName,
                        deviceSerialNumber});
            return ((LoginResponse)(results[0]));
        }
        
        public void InstitutionMemberLoginPasswordSecureAsync(string username, string password, long institutionId, string deviceTypeName, string deviceSerialNumber) {
            this.InstitutionMemberLoginPasswordSecureAsync(username, password, institutionId, deviceTypeName, deviceSerialNumber, null);
        }
        
        public void InstitutionMemberLoginPasswordSecureAsync(string username, string password, long institutionId, string deviceTypeName, string deviceSerialNumber, object userState) {
            if ((this.InstitutionMemberLoginPasswordSecureOperationCompleted == null)) {
                this.InstitutionMemberLoginPasswordSecureOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInstitutionMemberLoginPasswordSecureOperationCompleted);
            }
            this.InvokeAsync("InstitutionMemberLoginPasswordSecure", new object[] {
                        username,
                        password,
                        institutionId,
                        deviceTypeName,
                        deviceSerialNumber}, this.InstitutionMemberLoginPasswordSecureOperationCompleted, userState);
        }
        
        private void OnInstitutionMemberLoginPasswordSecureOperationCompleted(object arg) {
            if ((this.InstitutionMemberLoginPasswordSecureCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.InstitutionMemberLoginPasswordSecureCompleted(this, new InstitutionMemberLoginPasswordSecureCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/GetProject", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerProjectResponse GetProject(long fileId, string sessionId) {
            object[] results = this.Invoke("GetProject", new object[] {
                        fileId,
                        sessionId});
            return ((GetPlayerProjectResponse)(results[0]));
        }
        
        public void GetProjectAsync(long fileId, string sessionId) {
            this.GetProjectAsync(fileId, sessionId, null);
        }
        
        public void GetProjectAsync(long fileId, string sessionId, object userState) {
            if ((this.GetProjectOperationCompleted == null)) {
                this.GetProjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetProjectOperationCompleted);
            }
            this.InvokeAsync("GetProject", new object[] {
                        fileId,
                        sessionId}, this.GetProjectOperationCompleted, userState);
        }
        
        private void OnGetProjectOperationCompleted(object arg) {
            if ((this.GetProjectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetProjectCompleted(this, new GetProjectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/SaveProject", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SavePlayerProjectResponse SaveProject(long fileId, string sessionId, string changeXML, byte[][] pageChangeThumbnails, string[] pageChangeThumbnailPagePaths, string[] pageRemoveThumbnailPagePaths) {
            object[] results = this.Invoke("SaveProject", new object[] {
                        fileId,
                        sessionId,
                        changeXML,
                        pageChangeThumbnails,
                        pageChangeThumbnailPagePaths,
                        pageRemoveThumbnailPagePaths});
            return ((SavePlayerProjectResponse)(results[0]));
        }
        
        public void SaveProjectAsync(long fileId, string sessionId, string changeXML, byte[][] pageChangeThumbnails, string[] pageChangeThumbnailPagePaths, string[] pageRemoveThumbnailPagePaths) {
            this.SaveProjectAsync(fileId, sessionId, changeXML, pageChangeThumbnails, pageChangeThumbnailPagePaths, pageRemoveThumbnailPagePaths, null);
        }
        
        public void SaveProjectAsync(long fileId, string sessionId, string changeXML, byte[][] pageChangeThumbnails, string[] pageChangeThumbnailPagePaths, string[] pageRemoveThumbnailPagePaths, object userState) {
            if ((this.SaveProjectOperationCompleted == null)) {
                this.SaveProjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSaveProjectOperationCompleted);
            }
            this.InvokeAsync("SaveProject", new object[] {
                        fileId,
                        sessionId,
                        changeXML,
                        pageChangeThumbnails,
                        pageChangeThumbnailPagePaths,
                        pageRemoveThumbnailPagePaths}, this.SaveProjectOperationCompleted, userState);
        }
        
        private void OnSaveProjectOperationCompleted(object arg) {
            if ((this.SaveProjectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SaveProjectCompleted(this, new SaveProjectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/SaveProjectAs", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SavePlayerProjectAsResponse SaveProjectAs(string title, long oldFileId, string sessionId) {
            object[] results = this.Invoke("SaveProjectAs", new object[] {
                        title,
                        oldFileId,
                        sessionId});
            return ((SavePlayerProjectAsResponse)(results[0]));
        }
        
        public void SaveProjectAsAsync(string title, long oldFileId, string sessionId) {
            this.SaveProjectAsAsync(title, oldFileId, sessionId, null);
        }
        
        public void SaveProjectAsAsync(string title, long oldFileId, string sessionId, object userState) {
            if ((this.SaveProjectAsOperationCompleted == null)) {
                this.SaveProjectAsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSaveProjectAsOperationCompleted);
            }
            this.InvokeAsync("SaveProjectAs", new object[] {
                        title,
                        oldFileId,
                        sessionId}, this.SaveProjectAsOperationCompleted, userState);
        }
        
        private void OnSaveProjectAsOperationCompleted(object arg) {
            if ((this.SaveProjectAsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SaveProjectAsCompleted(this, new SaveProjectAsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/GetProjectLatestChanges", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerProjectLatestChangesResponse GetProjectLatestChanges(long fileId, string sessionId, string changeSetGuid) {
            object[] results = this.Invoke("GetProjectLatestChanges", new object[] {
                        fileId,
                        sessionId,
                        changeSetGuid});
            return ((GetPlayerProjectLatestChangesResponse)(results[0]));
        }
        
        public void GetProjectLatestChangesAsync(long fileId, string sessionId, string changeSetGuid) {
            this.GetProjectLatestChangesAsync(fileId, sessionId, changeSetGuid, null);
        }
        
        public void GetProjectLatestChangesAsync(long fileId, string sessionId, string changeSetGuid, object userState) {
            if ((this.GetProjectLatestChangesOperationCompleted == null)) {
                this.GetProjectLatestChangesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetProjectLatestChangesOperationCompleted);
            }
            this.InvokeAsync("GetProjectLatestChanges", new object[] {
                        fileId,
                        sessionId,
                        changeSetGuid}, this.GetProjectLatestChangesOperationCompleted, userState);
        }
        
        private void OnGetProjectLatestChangesOperationCompleted(object arg) {
            if ((this.GetProjectLatestChangesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetProjectLatestChangesCompleted(this, new GetProjectLatestChangesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/GetDeviceBackupGroups", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerGetDeviceBackupGroupsResponse GetDeviceBackupGroups(string sessionId) {
            object[] results = this.Invoke("GetDeviceBackupGroups", new object[] {
                        sessionId});
            return ((GetPlayerGetDeviceBackupGroupsResponse)(results[0]));
        }
        
        public void GetDeviceBackupGroupsAsync(string sessionId) {
            this.GetDeviceBackupGroupsAsync(sessionId, null);
        }
        
        public void GetDeviceBackupGroupsAsync(string sessionId, object userState) {
            if ((this.GetDeviceBackupGroupsOperationCompleted == null)) {
                this.GetDeviceBackupGroupsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDeviceBackupGroupsOperationCompleted);
            }
            this.InvokeAsync("GetDeviceBackupGroups", new object[] {
                        sessionId}, this.GetDeviceBackupGroupsOperationCompleted, userState);
        }
        
        private void OnGetDeviceBackupGroupsOperationCompleted(object arg) {
            if ((this.GetDeviceBackupGroupsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetDeviceBackupGroupsCompleted(this, new GetDeviceBackupGroupsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/GetDeviceBackupGroupDetail" +
            "s", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerGetDeviceBackupGroupDetailsResponse GetDeviceBackupGroupDetails(string sessionId, long backupSetId) {
            object[] results = this.Invoke("GetDeviceBackupGroupDetails", new object[] {
                        sessionId,
                        backupSetId});
            return ((GetPlayerGetDeviceBackupGroupDetailsResponse)(results[0]));
        }
        
        public void GetDeviceBackupGroupDetailsAsync(string sessionId, long backupSetId) {
            this.GetDeviceBackupGroupDetailsAsync(sessionId, backupSetId, null);
        }
        
        public void GetDeviceBackupGroupDetailsAsync(string sessionId, long backupSetId, object userState) {
            if ((this.GetDeviceBackupGroupDetailsOperationCompleted == null)) {
                this.GetDeviceBackupGroupDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDeviceBackupGroupDetailsOperationCompleted);
            }
            this.InvokeAsync("GetDeviceBackupGroupDetails", new object[] {
                        sessionId,
                        backupSetId}, this.GetDeviceBackupGroupDetailsOperationCompleted, userState);
        }
        
        private void OnGetDeviceBackupGroupDetailsOperationCompleted(object arg) {
            if ((this.GetDeviceBackupGroupDetailsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetDeviceBackupGroupDetailsCompleted(this, new GetDeviceBackupGroupDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/CreateDeviceBackupGroup", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerCreateDeviceBackupGroupResponse CreateDeviceBackupGroup(string sessionId, string name, string description, string softwareVersion, long totalSize, string backupType, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] defaultImage) {
            object[] results = this.Invoke("CreateDeviceBackupGroup", new object[] {
                        sessionId,
                        name,
                        description,
                        softwareVersion,
                        totalSize,
                        backupType,
                        defaultImage});
            return ((GetPlayerCreateDeviceBackupGroupResponse)(results[0]));
        }
        
        public void CreateDeviceBackupGroupAsync(string sessionId, string name, string description, string softwareVersion, long totalSize, string backupType, byte[] defaultImage) {
            this.CreateDeviceBackupGroupAsync(sessionId, name, description, softwareVersion, totalSize, backupType, defaultImage, null);
        }
        
        public void CreateDeviceBackupGroupAsync(string sessionId, string name, string description, string softwareVersion, long totalSize, string backupType, byte[] defaultImage, object userState) {
            if ((this.CreateDeviceBackupGroupOperationCompleted == null)) {
                this.CreateDeviceBackupGroupOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateDeviceBackupGroupOperationCompleted);
            }
            this.InvokeAsync("CreateDeviceBackupGroup", new object[] {
                        sessionId,
                        name,
                        description,
                        softwareVersion,
                        totalSize,
                        backupType,
                        defaultImage}, this.CreateDeviceBackupGroupOperationCompleted, userState);
        }
        
        private void OnCreateDeviceBackupGroupOperationCompleted(object arg) {
            if ((this.CreateDeviceBackupGroupCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CreateDeviceBackupGroupCompleted(this, new CreateDeviceBackupGroupCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/CreateDeviceBackupGroupV2", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerCreateDeviceBackupGroupResponse CreateDeviceBackupGroupV2(string sessionId, string name, string description, string softwareVersion, long totalSize, string backupType, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] defaultImage, string contentTitleIndentifier) {
            object[] results = this.Invoke("CreateDeviceBackupGroupV2", new object[] {
                        sessionId,
                        name,
                        description,
                        softwareVersion,
                        totalSize,
                        backupType,
                        defaultImage,
                        contentTitleIndentifier});
            return ((GetPlayerCreateDeviceBackupGroupResponse)(results[0]));
        }
        
        public void CreateDeviceBackupGroupV2Async(string sessionId, string name, string description, string softwareVersion, long totalSize, string backupType, byte[] defaultImage, string contentTitleIndentifier) {
            this.CreateDeviceBackupGroupV2Async(sessionId, name, description, softwareVersion, totalSize, backupType, defaultImage, contentTitleIndentifier, null);
        }
        
        public void CreateDeviceBackupGroupV2Async(string sessionId, string name, string description, string softwareVersion, long totalSize, string backupType, byte[] defaultImage, string contentTitleIndentifier, object userState) {
            if ((this.CreateDeviceBackupGroupV2OperationCompleted == null)) {
                this.CreateDeviceBackupGroupV2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateDeviceBackupGroupV2OperationCompleted);
            }
            this.InvokeAsync("CreateDeviceBackupGroupV2", new object[] {
                        sessionId,
                        name,
                        description,
                        softwareVersion,
                        totalSize,
                        backupType,
                        defaultImage,
                        contentTitleIndentifier}, this.CreateDeviceBackupGroupV2OperationCompleted, userState);
        }
        
        private void OnCreateDeviceBackupGroupV2OperationCompleted(object arg) {
            if ((this.CreateDeviceBackupGroupV2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CreateDeviceBackupGroupV2Completed(this, new CreateDeviceBackupGroupV2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/UpdateContentTitleUserPermi" +
            "ssion", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerUpdateDeviceContentTitleUserPermissionResponse UpdateContentTitleUserPermission(string sessionId, string[] deviceContentTitleIndentifiers) {
            object[] results = this.Invoke("UpdateContentTitleUserPermission", new object[] {
                        sessionId,
                        deviceContentTitleIndentifiers});
            return ((GetPlayerUpdateDeviceContentTitleUserPermissionResponse)(results[0]));
        }
        
        public void UpdateContentTitleUserPermissionAsync(string sessionId, string[] deviceContentTitleIndentifiers) {
            this.UpdateContentTitleUserPermissionAsync(sessionId, deviceContentTitleIndentifiers, null);
        }
        
        public void UpdateContentTitleUserPermissionAsync(string sessionId, string[] deviceContentTitleIndentifiers, object userState) {
            if ((this.UpdateContentTitleUserPermissionOperationCompleted == null)) {
                this.UpdateContentTitleUserPermissionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateContentTitleUserPermissionOperationCompleted);
            }
            this.InvokeAsync("UpdateContentTitleUserPermission", new object[] {
                        sessionId,
                        deviceContentTitleIndentifiers}, this.UpdateContentTitleUserPermissionOperationCompleted, userState);
        }
        
        private void OnUpdateContentTitleUserPermissionOperationCompleted(object arg) {
            if ((this.UpdateContentTitleUserPermissionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateContentTitleUserPermissionCompleted(this, new UpdateContentTitleUserPermissionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/DoesNewDeviceSoftwareReleas" +
            "eExist", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerDoesNewDeviceSoftwareReleaseExistResponse DoesNewDeviceSoftwareReleaseExist(string sessionId, string softwareVersion) {
            object[] results = this.Invoke("DoesNewDeviceSoftwareReleaseExist", new object[] {
                        sessionId,
                        softwareVersion});
            return ((GetPlayerDoesNewDeviceSoftwareReleaseExistResponse)(results[0]));
        }
        
        public void DoesNewDeviceSoftwareReleaseExistAsync(string sessionId, string softwareVersion) {
            this.DoesNewDeviceSoftwareReleaseExistAsync(sessionId, softwareVersion, null);
        }
        
        public void DoesNewDeviceSoftwareReleaseExistAsync(string sessionId, string softwareVersion, object userState) {
            if ((this.DoesNewDeviceSoftwareReleaseExistOperationCompleted == null)) {
                this.DoesNewDeviceSoftwareReleaseExistOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDoesNewDeviceSoftwareReleaseExistOperationCompleted);
            }
            this.InvokeAsync("DoesNewDeviceSoftwareReleaseExist", new object[] {
                        sessionId,
                        softwareVersion}, this.DoesNewDeviceSoftwareReleaseExistOperationCompleted, userState);
        }
        
        private void OnDoesNewDeviceSoftwareReleaseExistOperationCompleted(object arg) {
            if ((this.DoesNewDeviceSoftwareReleaseExistCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DoesNewDeviceSoftwareReleaseExistCompleted(this, new DoesNewDeviceSoftwareReleaseExistCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/DeleteDeviceBackupGroup", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerDeleteDeviceBackupGroupResponse DeleteDeviceBackupGroup(string sessionId, long deviceBackupGroupId) {
            object[] results = this.Invoke("DeleteDeviceBackupGroup", new object[] {
                        sessionId,
                        deviceBackupGroupId});
            return ((GetPlayerDeleteDeviceBackupGroupResponse)(results[0]));
        }
        
        public void DeleteDeviceBackupGroupAsync(string sessionId, long deviceBackupGroupId) {
            this.DeleteDeviceBackupGroupAsync(sessionId, deviceBackupGroupId, null);
        }
        
        public void DeleteDeviceBackupGroupAsync(string sessionId, long deviceBackupGroupId, object userState) {
            if ((this.DeleteDeviceBackupGroupOperationCompleted == null)) {
                this.DeleteDeviceBackupGroupOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteDeviceBackupGroupOperationCompleted);
            }
            this.InvokeAsync("DeleteDeviceBackupGroup", new object[] {
                        sessionId,
                        deviceBackupGroupId}, this.DeleteDeviceBackupGroupOperationCompleted, userState);
        }
        
        private void OnDeleteDeviceBackupGroupOperationCompleted(object arg) {
            if ((this.DeleteDeviceBackupGroupCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteDeviceBackupGroupCompleted(this, new DeleteDeviceBackupGroupCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/DeleteDeviceBackupGroupIte" +
            "m", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerDeleteDeviceBackupGroupItemResponse DeleteDeviceBackupGroupItem(string sessionId, long groupBackupItemId) {
            object[] results = this.Invoke("DeleteDeviceBackupGroupItem", new object[] {
                        sessionId,
                        groupBackupItemId});
            return ((GetPlayerDeleteDeviceBackupGroupItemResponse)(results[0]));
        }
        
        public void DeleteDeviceBackupGroupItemAsync(string sessionId, long groupBackupItemId) {
            this.DeleteDeviceBackupGroupItemAsync(sessionId, groupBackupItemId, null);
        }
        
        public void DeleteDeviceBackupGroupItemAsync(string sessionId, long groupBackupItemId, object userState) {
            if ((this.DeleteDeviceBackupGroupItemOperationCompleted == null)) {
                this.DeleteDeviceBackupGroupItemOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteDeviceBackupGroupItemOperationCompleted);
            }
            this.InvokeAsync("DeleteDeviceBackupGroupItem", new object[] {
                        sessionId,
                        groupBackupItemId}, this.DeleteDeviceBackupGroupItemOperationCompleted, userState);
        }
        
        private void OnDeleteDeviceBackupGroupItemOperationCompleted(object arg) {
            if ((this.DeleteDeviceBackupGroupItemCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteDeviceBackupGroupItemCompleted(this, new DeleteDeviceBackupGroupItemCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/SetDeviceMetadata", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SetPlayerDeviceMetadataResponse SetDeviceMetadata(string sessionId, string name, long availableSpace, long storageCapacity, string softwareVersion, int numberOfPages) {
            object[] results = this.Invoke("SetDeviceMetadata", new object[] {
                        sessionId,
                        name,
                        availableSpace,
                        storageCapacity,
                        softwareVersion,
                        numberOfPages});
            return ((SetPlayerDeviceMetadataResponse)(results[0]));
        }
        
        public void SetDeviceMetadataAsync(string sessionId, string name, long availableSpace, long storageCapacity, string softwareVersion, int numberOfPages) {
            this.SetDeviceMetadataAsync(sessionId, name, availableSpace, storageCapacity, softwareVersion, numberOfPages, null);
        }
        
        public void SetDeviceMetadataAsync(string sessionId, string name, long availableSpace, long storageCapacity, string softwareVersion, int numberOfPages, object userState) {
            if ((this.SetDeviceMetadataOperationCompleted == null)) {
                this.SetDeviceMetadataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetDeviceMetadataOperationCompleted);
            }
            this.InvokeAsync("SetDeviceMetadata", new object[] {
                        sessionId,
                        name,
                        availableSpace,
                        storageCapacity,
                        softwareVersion,
                        numberOfPages}, this.SetDeviceMetadataOperationCompleted, userState);
        }
        
        private void OnSetDeviceMetadataOperationCompleted(object arg) {
            if ((this.SetDeviceMetadataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetDeviceMetadataCompleted(this, new SetDeviceMetadataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/SearchMyMedia", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerSearchMyMediaResponse SearchMyMedia(string sessionId, string searchText, string searchExt, int selectedResultIndex, int numberToDisplay) {
            object[] results = this.Invoke("SearchMyMedia", new object[] {
                        sessionId,
                        searchText,
                        searchExt,
                        selectedResultIndex,
                        numberToDisplay});
            return ((GetPlayerSearchMyMediaResponse)(results[0]));
        }
        
        public void SearchMyMediaAsync(string sessionId, string searchText, string searchExt, int selectedResultIndex, int numberToDisplay) {
            this.SearchMyMediaAsync(sessionId, searchText, searchExt, selectedResultIndex, numberToDisplay, null);
        }
        
        public void SearchMyMediaAsync(string sessionId, string searchText, string searchExt, int selectedResultIndex, int numberToDisplay, object userState) {
            if ((this.SearchMyMediaOperationCompleted == null)) {
                this.SearchMyMediaOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSearchMyMediaOperationCompleted);
            }
            this.InvokeAsync("SearchMyMedia", new object[] {
                        sessionId,
                        searchText,
                        searchExt,
                        selectedResultIndex,
                        numberToDisplay}, this.SearchMyMediaOperationCompleted, userState);
        }
        
        private void OnSearchMyMediaOperationCompleted(object arg) {
            if ((this.SearchMyMediaCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SearchMyMediaCompleted(this, new SearchMyMediaCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/GetProjectThumbnails", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerGetProjectThumbnailsResponse GetProjectThumbnails(string sessionId, long fileId) {
            object[] results = this.Invoke("GetProjectThumbnails", new object[] {
                        sessionId,
                        fileId});
            return ((GetPlayerGetProjectThumbnailsResponse)(results[0]));
        }
        
        public void GetProjectThumbnailsAsync(string sessionId, long fileId) {
            this.GetProjectThumbnailsAsync(sessionId, fileId, null);
        }
        
        public void GetProjectThumbnailsAsync(string sessionId, long fileId, object userState) {
            if ((this.GetProjectThumbnailsOperationCompleted == null)) {
                this.GetProjectThumbnailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetProjectThumbnailsOperationCompleted);
            }
            this.InvokeAsync("GetProjectThumbnails", new object[] {
                        sessionId,
                        fileId}, this.GetProjectThumbnailsOperationCompleted, userState);
        }
        
        private void OnGetProjectThumbnailsOperationCompleted(object arg) {
            if ((this.GetProjectThumbnailsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetProjectThumbnailsCompleted(this, new GetProjectThumbnailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/DeleteDeviceAttachments", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerDeleteDeviceAttachmentResponse DeleteDeviceAttachments(string sessionId, string serialNumber) {
            object[] results = this.Invoke("DeleteDeviceAttachments", new object[] {
                        sessionId,
                        serialNumber});
            return ((GetPlayerDeleteDeviceAttachmentResponse)(results[0]));
        }
        
        public void DeleteDeviceAttachmentsAsync(string sessionId, string serialNumber) {
            this.DeleteDeviceAttachmentsAsync(sessionId, serialNumber, null);
        }
        
        public void DeleteDeviceAttachmentsAsync(string sessionId, string serialNumber, object userState) {
            if ((this.DeleteDeviceAttachmentsOperationCompleted == null)) {
                this.DeleteDeviceAttachmentsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteDeviceAttachmentsOperationCompleted);
            }
            this.InvokeAsync("DeleteDeviceAttachments", new object[] {
                        sessionId,
                        serialNumber}, this.DeleteDeviceAttachmentsOperationCompleted, userState);
        }
        
        private void OnDeleteDeviceAttachmentsOperationCompleted(object arg) {
            if ((this.DeleteDeviceAttachmentsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteDeviceAttachmentsCompleted(this, new DeleteDeviceAttachmentsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/PublicActivitySearch", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ActivityListSearchResponse PublicActivitySearch(string sessionId, string searchTextIn, string language, int selectedResultIndex, int numberToDisplay, int[] types, int sortBy, string fileExt, int categoryId, int subCategoryId, int deviceId, string fileVersion, int gradeLevel, int scanning, long folderId, long userId, int[] projectTemplateCategories) {
            object[] results = this.Invoke("PublicActivitySearch", new object[] {
                        sessionId,
                        searchTextIn,
                        language,
                        selectedResultIndex,
                        numberToDisplay,
                        types,
                        sortBy,
                        fileExt,
                        categoryId,
                        subCategoryId,
                        deviceId,
                        fileVersion,
                        gradeLevel,
                        scanning,
                        folderId,
                        userId,
                        projectTemplateCategories});
            return ((ActivityListSearchResponse)(results[0]));
        }
        
        public void PublicActivitySearchAsync(string sessionId, string searchTextIn, string language, int selectedResultIndex, int numberToDisplay, int[] types, int sortBy, string fileExt, int categoryId, int subCategoryId, int deviceId, string fileVersion, int gradeLevel, int scanning, long folderId, long userId, int[] projectTemplateCategories) {
            this.PublicActivitySearchAsync(sessionId, searchTextIn, language, selectedResultIndex, numberToDisplay, types, sortBy, fileExt, categoryId, subCategoryId, deviceId, fileVersion, gradeLevel, scanning, folderId, userId, projectTemplateCategories, null);
        }
        
        public void PublicActivitySearchAsync(string sessionId, string searchTextIn, string language, int selectedResultIndex, int numberToDisplay, int[] types, int sortBy, string fileExt, int categoryId, int subCategoryId, int deviceId, string fileVersion, int gradeLevel, int scanning, long folderId, long userId, int[] projectTemplateCategories, object userState) {
            if ((this.PublicActivitySearchOperationCompleted == null)) {
                this.PublicActivitySearchOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPublicActivitySearchOperationCompleted);
            }
            this.InvokeAsync("PublicActivitySearch", new object[] {
                        sessionId,
                        searchTextIn,
                        language,
                        selectedResultIndex,
                        numberToDisplay,
                        types,
                        sortBy,
                        fileExt,
                        categoryId,
                        subCategoryId,
                        deviceId,
                        fileVersion,
                        gradeLevel,
                        scanning,
                        folderId,
                        userId,
                        projectTemplateCategories}, this.PublicActivitySearchOperationCompleted, userState);
        }
        
        private void OnPublicActivitySearchOperationCompleted(object arg) {
            if ((this.PublicActivitySearchCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PublicActivitySearchCompleted(this, new PublicActivitySearchCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/ProcessPerformanceEvents", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ProcessEvneliaPerformanceEventsResponse ProcessPerformanceEvents(string sessionId, long fileId, long fileSetId, long sessionDetailId, string events, long institutionMemberId) {
            object[] results = this.Invoke("ProcessPerformanceEvents", new object[] {
                        sessionId,
                        fileId,
                        fileSetId,
                        sessionDetailId,
                        events,
                        institutionMemberId});
            return ((ProcessEvneliaPerformanceEventsResponse)(results[0]));
        }
        
        public void ProcessPerformanceEventsAsync(string sessionId, long fileId, long fileSetId, long sessionDetailId, string events, long institutionMemberId) {
            this.ProcessPerformanceEventsAsync(sessionId, fileId, fileSetId, sessionDetailId, events, institutionMemberId, null);
        }
        
        public void ProcessPerformanceEventsAsync(string sessionId, long fileId, long fileSetId, long sessionDetailId, string events, long institutionMemberId, object userState) {
            if ((this.ProcessPerformanceEventsOperationCompleted == null)) {
                this.ProcessPerformanceEventsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnProcessPerformanceEventsOperationCompleted);
            }
            this.InvokeAsync("ProcessPerformanceEvents", new object[] {
                        sessionId,
                        fileId,
                        fileSetId,
                        sessionDetailId,
                        events,
                        institutionMemberId}, this.ProcessPerformanceEventsOperationCompleted, userState);
        }
        
        private void OnProcessPerformanceEventsOperationCompleted(object arg) {
            if ((this.ProcessPerformanceEventsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ProcessPerformanceEventsCompleted(this, new ProcessPerformanceEventsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/GetDeviceVoiceList", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerDeviceVoiceListResponse GetDeviceVoiceList(string sessionId) {
            object[] results = this.Invoke("GetDeviceVoiceList", new object[] {
                        sessionId});
            return ((GetPlayerDeviceVoiceListResponse)(results[0]));
        }
        
        public void GetDeviceVoiceListAsync(string sessionId) {
            this.GetDeviceVoiceListAsync(sessionId, null);
        }
        
        public void GetDeviceVoiceListAsync(string sessionId, object userState) {
            if ((this.GetDeviceVoiceListOperationCompleted == null)) {
                this.GetDeviceVoiceListOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDeviceVoiceListOperationCompleted);
            }
            this.InvokeAsync("GetDeviceVoiceList", new object[] {
                        sessionId}, this.GetDeviceVoiceListOperationCompleted, userState);
        }
        
        private void OnGetDeviceVoiceListOperationCompleted(object arg) {
            if ((this.GetDeviceVoiceListCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetDeviceVoiceListCompleted(this, new GetDeviceVoiceListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/GetAssignments", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerAssignmentsResponse GetAssignments(string sessionId, long institutionMemberId) {
            object[] results = this.Invoke("GetAssignments", new object[] {
                        sessionId,
                        institutionMemberId});
            return ((GetPlayerAssignmentsResponse)(results[0]));
        }
        
        public void GetAssignmentsAsync(string sessionId, long institutionMemberId) {
            this.GetAssignmentsAsync(sessionId, institutionMemberId, null);
        }
        
        public void GetAssignmentsAsync(string sessionId, long institutionMemberId, object userState) {
            if ((this.GetAssignmentsOperationCompleted == null)) {
                this.GetAssignmentsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAssignmentsOperationCompleted);
            }
            this.InvokeAsync("GetAssignments", new object[] {
                        sessionId,
                        institutionMemberId}, this.GetAssignmentsOperationCompleted, userState);
        }
        
        private void OnGetAssignmentsOperationCompleted(object arg) {
            if ((this.GetAssignmentsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAssignmentsCompleted(this, new GetAssignmentsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/SetSymbolateOverride", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetPlayerSetSymbolateOverrideResponse SetSymbolateOverride(string sessionId, long symbolId, bool isLibrarySymbol, string label, string languageCultureCode) {
            object[] results = this.Invoke("SetSymbolateOverride", new object[] {
                        sessionId,
                        symbolId,
                        isLibrarySymbol,
                        label,
                        languageCultureCode});
            return ((GetPlayerSetSymbolateOverrideResponse)(results[0]));
        }
        
        public void SetSymbolateOverrideAsync(string sessionId, long symbolId, bool isLibrarySymbol, string label, string languageCultureCode) {
            this.SetSymbolateOverrideAsync(sessionId, symbolId, isLibrarySymbol, label, languageCultureCode, null);
        }
        
        public void SetSymbolateOverrideAsync(string sessionId, long symbolId, bool isLibrarySymbol, string label, string languageCultureCode, object userState) {
            if ((this.SetSymbolateOverrideOperationCompleted == null)) {
                this.SetSymbolateOverrideOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetSymbolateOverrideOperationCompleted);
            }
            this.InvokeAsync("SetSymbolateOverride", new object[] {
                        sessionId,
                        symbolId,
                        isLibrarySymbol,
                        label,
                        languageCultureCode}, this.SetSymbolateOverrideOperationCompleted, userState);
        }
        
        private void OnSetSymbolateOverrideOperationCompleted(object arg) {
            if ((this.SetSymbolateOverrideCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetSymbolateOverrideCompleted(this, new SetSymbolateOverrideCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.symbolshare.example/Services/SymbolService.asmx/CreateErrorReport", RequestNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", ResponseNamespace="http://www.symbolshare.example/Services/SymbolService.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CreatePlayerErrorReportResponse CreateErrorReport(string sessionId, string errorMessage, string stackTrace, long fileId, string fbProject) {
            object[] results = this.Invoke("CreateErrorReport", new object[] {
                        sessionId,
                        errorMessage,
                        stackTrace,
                        fileId,
                        fbProject});
            return ((CreatePlayerErrorReportResponse)(results[0]));
        }
        
        public void CreateErrorReportAsync(string sessionId, string errorMessage, string stackTrace, long fileId, string fbProject) {
            this.CreateErrorReportAsync(sessionId, errorMessage, stackTrace, fileId, fbProject, null);
        }
        
        public void CreateErrorReportAsync(string sessionId, string errorMessage, string stackTrace, long fileId, string fbProject, object userState) {
            if ((this.CreateErrorReportOperationCompleted == null)) {
                this.CreateErrorReportOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateErrorReportOperationCompleted);
            }
            this.InvokeAsync("CreateErrorReport", new object[] {
                        sessionId,
                        errorMessage,
                        stackTrace,
                        fileId,
                        fbProject}, this.CreateErrorReportOperationCompleted, userState);
        }
        
        private void OnCreateErrorReportOperationCompleted(object arg) {
            if ((this.CreateErrorReportCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CreateErrorReportCompleted(this, new CreateErrorReportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}
