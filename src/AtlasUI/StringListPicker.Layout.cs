namespace PelteMex.AtlasUI {
    using System.Xml;
    
    public partial class StringListPicker : PelteMex.AtlasUI.SystemDialogPopupWrapper {
        
        private PelteMex.Atom.AtomListView _stringList;
        
        private PelteMex.Atom.Label _titleLabel;
        
        private PelteMex.Atom.Button _okBtn;
        
        private PelteMex.Atom.Label _btnLabelOK;
        
        private PelteMex.Atom.Button _cancelBtn;
        
        private PelteMex.Atom.Label _btnLabelCancel;
        
        private static System.Resources.ResourceManager resourceMan = new System.Resources.ResourceManager(typeof(StringListPicker).Namespace + ".StringListPicker", typeof(StringListPicker).Assembly);
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PelteMex.VSAddin.Common.PageCodeGeneratorHelper", "2.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCode()]
        public void Initialize(bool display) {
            System.Xml.XmlDocument value = new System.Xml.XmlDocument();
            value.LoadXml("<atomwrapper class=\"PelteMex.Atom.Page\" key=\"page\"><page version=\"1.0\" name=\"StringListPi" +
                    "cker\"><stretchbackgroundimg value=\"false\" /><properties version=\"1\"><prop name=\"" +
                    "ModifiedAt\" value=\"5/3/2010 2:54:24 PM\" /><prop name=\"ModifiedBy\" value=\"EXAMPLEDOM" +
                    "\\pagedesigner\" /><prop name=\"ModifiedWith\" value=\"Atlas\" /><prop name=\"Target\" value=\"" +
                    "Atlas\" /><prop name=\"CreatedWith\" value=\"Atlas\" /><prop name=\"CreatedAt\" value=\"5/3" +
                    "/2010 2:49:32 PM\" /><prop name=\"CreatedBy\" value=\"EXAMPLEDOM\\pagedesigner\" /></properties>" +
                    "<themeID value=\"4117ceaa-81c0-4638-9640-1a5f2ea24770\" /><atomOpen version=\"1.0\"><lay" +
                    "out value=\"FreeForm\" /><dyninsert value=\"DesignOnly\" /><arrangetype value=\"Row\" /><gri" +
                    "drows value=\"1\" /><gridcols value=\"1\" /><gridmargin value=\"0\" /><gridinsert value=\"S" +
                    "hiftRight\" /><gridvisible value=\"DesignOnly\" /><gridsnap value=\"Fill\" /><atom version" +
                    "=\"1.0\" name=\"StringListPicker\" parent=\"\" type=\"PelteMex.Atom.Page\"><boundingBox X=\"0" +
                    "\" Y=\"0\" Width=\"700\" Height=\"500\" /><ThemeProp><Id Group=\"System\" Subgroup=\"0\" Id=\"" +
                    "0\" /></ThemeProp><uniqueId value=\"3f0da410-fd93-428b-b665-bd4fdef62066\" /><Visible valu" +
                    "e=\"True\" /><Enabled value=\"True\" /><Locked value=\"False\" /><scanOrder value=\"-1\" /><gr" +
                    "oupScanType value=\"Default\" /><MovableType value=\"None\" /><IsTarget value=\"False\" /><Gr" +
                    "idLoc value=\"0;0\" /><textCue /><events version=\"1.0\" /></atom><children><AtomListView v" +
                    "ersion=\"1.0\" name=\"stringList\"><atomOpen version=\"1.0\"><layout value=\"FreeForm\" /><dyn" +
                    "insert value=\"DesignOnly\" /><arrangetype value=\"Row\" /><gridrows value=\"1\" /><gridcols" +
                    " value=\"1\" /><gridmargin value=\"0\" /><gridinsert value=\"ShiftRight\" /><gridvisible valu" +
                    "e=\"DesignOnly\" /><gridsnap value=\"Fill\" /><atom version=\"1.0\" name=\"stringList\" paren" +
                    "t=\"StringListPicker\" type=\"PelteMex.Atom.AtomListView\"><boundingBox X=\"10\" Y=\"40\" Widt" +
                    "h=\"680\" Height=\"395\" /><ThemeProp><Id Group=\"System\" Subgroup=\"0\" Id=\"0\" /></ThemePro" +
                    "p><uniqueId value=\"0917a1bc-e77a-4bdb-b890-14df9cb92d59\" /><Visible value=\"True\" /><Enab" +
                    "led value=\"True\" /><Locked value=\"False\" /><scanOrder value=\"-1\" /><groupScanType valu" +
                    "e=\"Default\" /><MovableType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0;" +
                    "0\" /><textCue /></atom><children><DvScrollBar version=\"1.0\" name=\"\"><minVal value=\"0\" /" +
                    "><maxVal value=\"100\" /><increment value=\"1\" /><pageSize value=\"10\" /><style value=\"Horiz" +
                    "ontal\" /><atomClosed version=\"1.0\"><atom version=\"1.0\" name=\"\" parent=\"stringList\" ty" +
                    "pe=\"PelteMex.Atom.DvScrollBar\"><boundingBox X=\"0\" Y=\"0\" Width=\"0\" Height=\"0\" /><ThemeP" +
                    "rop><Id Group=\"System\" Subgroup=\"0\" Id=\"0\" /></ThemeProp><uniqueId value=\"ad079791-51e" +
                    "0-4fb3-ba13-04e08482d3ed\" /><Visible value=\"False\" /><Enabled value=\"True\" /><Locked valu" +
                    "e=\"False\" /><scanOrder value=\"-1\" /><groupScanType value=\"Default\" /><MovableType value" +
                    "=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0;0\" /><textCue /></atom></atomClose" +
                    "d></DvScrollBar><DvScrollBar version=\"1.0\" name=\"\"><minVal value=\"0\" /><maxVal value=\"10" +
                    "0\" /><increment value=\"1\" /><pageSize value=\"10\" /><style value=\"Vertical\" /><atomClose" +
                    "d version=\"1.0\"><atom version=\"1.0\" name=\"\" parent=\"stringList\" type=\"PelteMex.Atom.Dv" +
                    "ScrollBar\"><boundingBox X=\"0\" Y=\"0\" Width=\"0\" Height=\"0\" /><ThemeProp><Id Group=\"Sys" +
                    "tem\" Subgroup=\"0\" Id=\"0\" /></ThemeProp><uniqueId value=\"f09a30da-2c0a-4aec-a01e-65e4046" +
                    "2ec72\" /><Visible value=\"False\" /><Enabled value=\"True\" /><Locked value=\"False\" /><sca" +
                    "nOrder value=\"-1\" /><groupScanType value=\"Default\" /><MovableType value=\"None\" /><IsTar" +
                    "get value=\"False\" /><GridLoc value=\"0;0\" /><textCue /></atom></atomClosed></DvScrollBar><" +
                    "/children></atomOpen></AtomListView><label version=\"1.0\" name=\"titleLabel\"><text value=" +
                    "\"{:vjust=center}{:p just=left indent=0 linelead=1 paralead=1}{:face=\'Verdana\'}{:ptSz=18}" +
                    "{:color=255,255,255,255}Label Text\" /><autoGrowLabel value=\"None\" /><symbolate value=\"Fa" +
                    "lse\" /><SelectionType value=\"None\" /><symbolateLocation value=\"OnTop\" /><symbolateHeight" +
                    " value=\"50\" /><symbolateWhat value=\"All\" /><symbolateWords value=\"\" /><symbolateSameWid" +
                    "th value=\"False\" /><atomClosed version=\"1.0\"><atom version=\"1.0\" name=\"titleLabel\" par" +
                    "ent=\"StringListPicker\" type=\"PelteMex.Atom.Label\"><boundingBox X=\"10\" Y=\"2\" Width=\"536\"" +
                    " Height=\"30\" /><ThemeProp><Id Group=\"System\" Subgroup=\"0\" Id=\"0\" /></ThemeProp><unique" +
                    "Id value=\"90062d10-a091-40c1-a3f3-96ec807ee3f5\" /><Visible value=\"True\" /><Enabled value=" +
                    "\"True\" /><Locked value=\"False\" /><scanOrder value=\"-1\" /><groupScanType value=\"Default" +
                    "\" /><MovableType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0;0\" /><textC" +
                    "ue /><events version=\"1.0\" /></atom></atomClosed></label><button version=\"1.0\" name=\"ok" +
                    "Btn\"><clipcontent value=\"Fit\" /><buttonType value=\"Standard\" /><selectable value=\"True" +
                    "\" /><atomOpen version=\"1.0\"><layout value=\"Fill\" /><dyninsert value=\"DesignOnly\" /><ar" +
                    "rangetype value=\"Row\" /><gridrows value=\"1\" /><gridcols value=\"1\" /><gridmargin value=" +
                    "\"0\" /><gridinsert value=\"ShiftRight\" /><gridvisible value=\"DesignOnly\" /><gridsnap val" +
                    "ue=\"Fill\" /><atom version=\"1.0\" name=\"okBtn\" parent=\"StringListPicker\" type=\"PelteMex." +
                    "Atom.Button\"><boundingBox X=\"490\" Y=\"440\" Width=\"100\" Height=\"50\" /><ThemeProp><Id Gr" +
                    "oup=\"System\" Subgroup=\"2\" Id=\"1\" /></ThemeProp><uniqueId value=\"df474f40-ec27-4e60-92" +
                    "22-686ccf57a654\" /><Visible value=\"True\" /><Enabled value=\"True\" /><Locked value=\"False\"" +
                    " /><scanOrder value=\"-1\" /><groupScanType value=\"Default\" /><MovableType value=\"None\" />" +
                    "<IsTarget value=\"False\" /><GridLoc value=\"0;0\" /><audioCue version=\"1.0\"><text>OK</text" +
                    "></audioCue><textCue /><events version=\"1.0\" /></atom><children><SmartSym version=\"1.0\"" +
                    " name=\"\"><useFrame value=\"True\" /><symlayout value=\"LabelOnlyCenter\" /><hjust value=\"C" +
                    "enter\" /><vjust value=\"Center\" /><SelectionType value=\"None\" /><atomOpen version=\"1.0\"" +
                    "><layout value=\"FreeForm\" /><dyninsert value=\"DesignOnly\" /><arrangetype value=\"Row\" /><" +
                    "gridrows value=\"1\" /><gridcols value=\"1\" /><gridmargin value=\"0\" /><gridinsert value=\"" +
                    "ShiftRight\" /><gridvisible value=\"DesignOnly\" /><gridsnap value=\"Fill\" /><atom version=" +
                    "\"1.0\" name=\"\" parent=\"okBtn\" type=\"PelteMex.Atom.SmartSym\"><boundingBox X=\"0\" Y=\"0\" " +
                    "Width=\"98\" Height=\"48\" /><ThemeProp><Id Group=\"System\" Subgroup=\"0\" Id=\"0\" /></ThemeP" +
                    "rop><uniqueId value=\"d22d7e13-27bc-48a4-b936-a7076bef97c4\" /><Visible value=\"True\" /><Ena" +
                    "bled value=\"True\" /><Locked value=\"False\" /><scanOrder value=\"-1\" /><groupScanType valu" +
                    "e=\"Default\" /><MovableType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0;" +
                    "0\" /><textCue /></atom><children><label version=\"1.0\" name=\"btnLabelOK\"><text value=\"{:" +
                    "vjust=center}{:p just=center indent=0 linelead=1 paralead=1}{:b}OK\" /><autoGrowLabel value" +
                    "=\"None\" /><symbolate value=\"False\" /><SelectionType value=\"None\" /><symbolateLocation v" +
                    "alue=\"OnTop\" /><symbolateHeight value=\"50\" /><symbolateWhat value=\"All\" /><symbolateWor" +
                    "ds value=\"\" /><symbolateSameWidth value=\"False\" /><atomClosed version=\"1.0\"><atom versio" +
                    "n=\"1.0\" name=\"btnLabelOK\" parent=\"\" type=\"PelteMex.Atom.Label\"><boundingBox X=\"0\" Y=\"0" +
                    "\" Width=\"98\" Height=\"48\" /><ThemeProp><Id Group=\"System\" Subgroup=\"0\" Id=\"0\" /></Them" +
                    "eProp><uniqueId value=\"49933c03-de88-4151-8130-5a2abc3c4faa\" /><Visible value=\"True\" /><E" +
                    "nabled value=\"True\" /><Locked value=\"False\" /><scanOrder value=\"-1\" /><groupScanType va" +
                    "lue=\"Default\" /><MovableType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0" +
                    ";0\" /><textCue /></atom></atomClosed></label></children></atomOpen></SmartSym></children></" +
                    "atomOpen></button><button version=\"1.0\" name=\"cancelBtn\"><clipcontent value=\"Fit\" /><but" +
                    "tonType value=\"Standard\" /><selectable value=\"True\" /><atomOpen version=\"1.0\"><layout val" +
                    "ue=\"Fill\" /><dyninsert value=\"DesignOnly\" /><arrangetype value=\"Row\" /><gridrows value=\"" +
                    "1\" /><gridcols value=\"1\" /><gridmargin value=\"0\" /><gridinsert value=\"ShiftRight\" /><gr" +
                    "idvisible value=\"DesignOnly\" /><gridsnap value=\"Fill\" /><atom version=\"1.0\" name=\"cance" +
                    "lBtn\" parent=\"StringListPicker\" type=\"PelteMex.Atom.Button\"><boundingBox X=\"590\" Y=\"440" +
                    "\" Width=\"100\" Height=\"50\" /><ThemeProp><Id Group=\"System\" Subgroup=\"2\" Id=\"3\" /></The" +
                    "meProp><uniqueId value=\"7537b275-c999-4491-84cd-4968342eac33\" /><Visible value=\"True\" /><" +
                    "Enabled value=\"True\" /><Locked value=\"False\" /><scanOrder value=\"-1\" /><groupScanType v" +
                    "alue=\"Default\" /><MovableType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=" +
                    "\"0;0\" /><audioCue version=\"1.0\"><text>Cancel</text></audioCue><textCue /><events version" +
                    "=\"1.0\" /></atom><children><SmartSym version=\"1.0\" name=\"\"><useFrame value=\"True\" /><sy" +
                    "mlayout value=\"LabelOnlyCenter\" /><hjust value=\"Center\" /><vjust value=\"Center\" /><Selec" +
                    "tionType value=\"None\" /><atomOpen version=\"1.0\"><layout value=\"FreeForm\" /><dyninsert va" +
                    "lue=\"DesignOnly\" /><arrangetype value=\"Row\" /><gridrows value=\"1\" /><gridcols value=\"1" +
                    "\" /><gridmargin value=\"0\" /><gridinsert value=\"ShiftRight\" /><gridvisible value=\"DesignO" +
                    "nly\" /><gridsnap value=\"Fill\" /><atom version=\"1.0\" name=\"\" parent=\"cancelBtn\" type=" +
                    "\"PelteMex.Atom.SmartSym\"><boundingBox X=\"0\" Y=\"0\" Width=\"98\" Height=\"48\" /><ThemeProp>" +
                    "<Id Group=\"System\" Subgroup=\"0\" Id=\"0\" /></ThemeProp><uniqueId value=\"679b501d-44f1-49b" +
                    "8-a915-67ec4ed62f6d\" /><Visible value=\"True\" /><Enabled value=\"True\" /><Locked value=\"Fa" +
                    "lse\" /><scanOrder value=\"-1\" /><groupScanType value=\"Default\" /><MovableType value=\"Non" +
                    "e\" /><IsTarget value=\"False\" /><GridLoc value=\"0;0\" /><textCue /></atom><children><label" +
                    " version=\"1.0\" name=\"btnLabelCancel\"><text value=\"{:vjust=center}{:p just=center indent=" +
                    "0 linelead=1 paralead=1}{:b}Cancel\" /><autoGrowLabel value=\"None\" /><symbolate v" +
                    "alue=\"False\" /><SelectionType value=\"None\" /><symbolateLocation value=\"OnTop\" /><symbol" +
                    "ateHeight value=\"50\" /><symbolateWhat value=\"All\" /><symbolateWords value=\"\" /><symbola" +
                    "teSameWidth value=\"False\" /><atomClosed version=\"1.0\"><atom version=\"1.0\" name=\"btnLabel" +
                    "Cancel\" parent=\"\" type=\"PelteMex.Atom.Label\"><boundingBox X=\"0\" Y=\"0\" Width=\"98\" Heig" +
                    "ht=\"48\" /><ThemeProp><Id Group=\"System\" Subgroup=\"0\" Id=\"0\" /></ThemeProp><uniqueId v" +
                    "alue=\"d0e0675b-86f5-4766-88ab-a8636785cddd\" /><Visible value=\"True\" /><Enabled value=\"Tr" +
                    "ue\" /><Locked value=\"False\" /><scanOrder value=\"-1\" /><groupScanType value=\"Default\" /" +
                    "><MovableType value=\"None\" /><IsTarget value=\"False\" /><GridLoc value=\"0;0\" /><textCue /" +
                    "></atom></atomClosed></label></children></atomOpen></SmartSym></children></atomOpen></butto" +
                    "n></children></atomOpen></page></atomwrapper>");
            this.Load(value.DocumentElement.CreateNavigator(), display);
            this._stringList = ((PelteMex.Atom.AtomListView)(this.FindUniqueId("0917a1bc-e77a-4bdb-b890-14df9cb92d59")));
            this._titleLabel = ((PelteMex.Atom.Label)(this.FindUniqueId("90062d10-a091-40c1-a3f3-96ec807ee3f5")));
            this._okBtn = ((PelteMex.Atom.Button)(this.FindUniqueId("df474f40-ec27-4e60-9222-686ccf57a654")));
            this._btnLabelOK = ((PelteMex.Atom.Label)(this.FindUniqueId("49933c03-de88-4151-8130-5a2abc3c4faa")));
            this._cancelBtn = ((PelteMex.Atom.Button)(this.FindUniqueId("7537b275-c999-4491-84cd-4968342eac33")));
            this._btnLabelCancel = ((PelteMex.Atom.Label)(this.FindUniqueId("d0e0675b-86f5-4766-88ab-a8636785cddd")));
        }
    }
}
