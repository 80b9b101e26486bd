/*
 * Declares two contracts that core dialogs call through: one for project and page operations such
 * as creating, opening, saving, importing and printing, and one that supplies editors for symbols
 * and script variables.
 */
using System;
using PelteMex.LWData;
using ProjectSys;
using DataManager;
using System.Windows.Forms;
using PelteMex.AseCore.Ast;

namespace PelteMex.CoreDialogs
{
    public interface IProjectAtlas
    {
        PelteMex.AppManager.AppMngr AppMngr { get; } 
        /// <summary>
        /// CloseTab, SavePage, ResetTabText and OpenPage refer to a page by its integer id, while
        /// NewPage places a new page after a DataRecord.
        /// </summary>
        void CloseTab(int pgId, bool prompt);
        void EditVariables(MpsVariableStore varStore);
        void EditMacros(MpsFolder folder);
        bool SavePage(int recordId);
        void PrintProject(MpsProject project, bool recurse);
        void ProjectSetup(bool running);
        PelteMex.Atom.Page NewPage(MpsProject project, DataRecord afterRecord, bool newTab, bool fromTemplate);
        NewProjectData NewProject(bool fromTemplate, bool isActivity, string seedName);
        void ActivityProperties(MpsProject project);
        void ProjectProperties();
        void OnProjectThemeChanged(MpsProject project, Guid themeID);
        PelteMex.Atom.Page ImportPage(MpsProject project);
        void ImportPageFolders(MpsProject project);
        bool ImportFromEvnelia(MpsProject parentProject, MpsProjectTreeNode parentProjectTreeNode,
                                  bool importMostRecent, string path);
        void ImportFromProject(MpsProjectTreeNode parentProjectTreeNode);
        void ResetTabText(int pgId);
        PelteMex.AppManager.AppWindow OpenPage(int pageID, bool switchTab, bool newTab);
        void PrintPage(MpsPage pageRec);
        void SetTool(PelteMex.AppManager.DesignToolType toolType);
        /// <summary>
        /// Same as the overload above, plus the setToolBtn flag, which the first overload does not
        /// take.
        /// </summary>
        void SetTool(PelteMex.AppManager.DesignToolType toolType, bool setToolBtn);
    }

    public interface IDataEditorSupplier
    {
        OpenSymbolBrowser GetSymbolEditor(MpsMediaCacheManager cacheMngr, SymbolReference symbolRef);
        /// <summary>
        /// Returns a plain Form rather than a typed dialog, so callers can use only Form members on
        /// the result.
        /// </summary>
        Form GetAdvVariableEditor(MpsProject enumProject, AseValueType type, ScriptVarData data);
    }

}
