namespace PelteMex.DesignerCore.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("PelteMex.DesignerCore.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
        
        internal static System.Drawing.Bitmap AlignTableCellMiddleCenterHS {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("AlignTableCellMiddleCenterHS", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap AlignTableCellMiddleLeftJustHS {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("AlignTableCellMiddleLeftJustHS", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap AlignTableCellMiddleRightHS {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("AlignTableCellMiddleRightHS", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap boldhs {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("boldhs", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap Bullets {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Bullets", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap Cancel16 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Cancel16", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap Catagory32 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Catagory32", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap CheckBoxHS {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("CheckBoxHS", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap Color_fontHS {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Color_fontHS", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap ColorBkg_fontHS {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ColorBkg_fontHS", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap CopyHS {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("CopyHS", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap CutHS {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("CutHS", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap DeleteHS {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("DeleteHS", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap Edit {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Edit", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap EditTableHS {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("EditTableHS", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap Event {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Event", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap export16 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("export16", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap Favorites16 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Favorites16", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap Folder32 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Folder32", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap FontDecrease {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("FontDecrease", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap FontHS {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("FontHS", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap FontIncrease {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("FontIncrease", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap FunctionHS {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("FunctionHS", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap import16 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("import16", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap info16 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("info16", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap InsertPictureHS {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("InsertPictureHS", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap ItalicHS {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ItalicHS", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap LeftIndent {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("LeftIndent", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap Lock24 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Lock24", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap Macro24 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Macro24", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap NewDocumentHS {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("NewDocumentHS", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap NewFolderHS {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("NewFolderHS", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap ok16 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ok16", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap openHS {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("openHS", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap OptionsHS {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("OptionsHS", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap pan_tool_highlight {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("pan_tool_highlight", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap PasteHS {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PasteHS", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap PauseHS {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PauseHS", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap PauseNextTask {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PauseNextTask", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap PlayHS {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("PlayHS", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap portraitandlandscape {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("portraitandlandscape", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap RenameFolderHS {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RenameFolderHS", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap RightIndent {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RightIndent", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap RunToSelected {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("RunToSelected", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap Snippet16 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Snippet16", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap splash {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("splash", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap StepIn {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("StepIn", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap StepOut {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("StepOut", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap StepOver {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("StepOver", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap sym_tool_search_bkg {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("sym_tool_search_bkg", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap Symbol32 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Symbol32", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap Symbol72 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Symbol72", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap Tag32 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Tag32", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap text_bottom {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("text_bottom", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap text_hcenter {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("text_hcenter", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap text_left {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("text_left", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap text_right {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("text_right", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap text_top {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("text_top", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap text_vcenter {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("text_vcenter", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap UnFavorites16 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("UnFavorites16", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap Underline {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Underline", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap EditInformationHS {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("EditInformationHS", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap SaveFormDesignHS {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("SaveFormDesignHS", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap layout_auto_center {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("layout_auto_center", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap layout_auto_circle {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("layout_auto_circle", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap layout_auto_grid {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("layout_auto_grid", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap layout_fill {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("layout_fill", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap layout_freeform {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("layout_freeform", resourceCulture))); }
        }
        
        internal static System.Drawing.Bitmap layout_grid {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("layout_grid", resourceCulture))); }
        }
    }
}
