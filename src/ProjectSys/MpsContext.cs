/*
 * Ties a running project to the script engine. It derives from AseContextList, so the scripts it
 * starts are held and stopped through it, and it acts as the variable and macro store they all
 * share. Every variable or macro lookup builds a ScopeStore for the scope in force: the running
 * script's folder, else the current page, else the root project. That store walks from the folder
 * up through its parents before falling back to the engine. Around this sit helpers scripts call:
 * resolving pages and folders by path, stepping through sibling pages, a back/forward page
 * history, and counting the media a script names.
 */
using System;
using System.Collections.Generic;

using DataManager;
using PelteMex.AseAtom;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Base;
using PelteMex.AseCore.Compiler;
using PelteMex.AseCore.Engine;
using PelteMex.Atom;
using PelteMex.Core;

namespace ProjectSys
{
    /// <summary>
    /// A project as it runs: the scripts running for it (it is their context list), the
    /// variables and macros a script sees from where it runs (its page, then each folder above
    /// it, then the engine), the page history, and the ways scripts name pages, activities and
    /// variables by path. It is the shared variable store of the scripts it runs.
    /// </summary>
    public class MpsContext : AseContextList, IAseVariableStore, IAseMacroStore
    {
        /// <summary>A page the history went through.</summary>
        public class PageStackItem : HistoryStackItem
        {
            /// <summary>
            /// The history stores the page's RecordID rather than the page. PageBack and
            /// PageForward look the page up again through GetPage.
            /// </summary>
            public PageStackItem(MpsPage page) : base(page.Name)
            {
                PageId = page.RecordID;
            }

            public int PageId { get; private set; }
        }

        /// <summary>The script context of one event or expression, seeing the variables and macros of its folder.</summary>
        public class MpsExecContext : AtomContext
        {
            /// <summary>
            /// Borrows the engine, evaluator and main window from owner, and makes owner the
            /// SharedVariableStore so variable access goes through MpsContext's scope search.
            /// </summary>
            public MpsExecContext(MpsContext owner, MpsFolder scope)
                : base(owner._engine, owner._evaluator, owner.MainWindow)
            {
                Owner = owner;
                Scope = scope;
                SharedVariableStore = owner;
            }

            /// <summary>
            /// Copy constructor used by MpsDebuggerContext. It keeps Owner and Scope, so console
            /// expressions see the same folder as the script they stand in for.
            /// </summary>
            protected MpsExecContext(MpsExecContext other)
                : base(other)
            {
                Owner = other.Owner;
                Scope = other.Scope;
                SharedVariableStore = other.Owner;
            }

            public MpsContext Owner { get; private set; }
            public MpsFolder Scope { get; private set; }

            /// <summary>
            /// Points the engine's single MacroStore at Owner. It is called before every run and
            /// every update so macro lookups go through Owner's scope search.
            /// </summary>
            internal void UseMacros()
            {
                if (Engine != null)
                    Engine.MacroStore = Owner;
            }

            /// <summary>
            /// Each resumed step re-points the macro store before the base update carries on with
            /// the script.
            /// </summary>
            protected override AseUpdateResult DoUpdate()
            {
                UseMacros();
                return base.DoUpdate();
            }
        }

        /// <summary>The context the script console works out expressions in; the debugger never stops it.</summary>
        public class MpsDebuggerContext : MpsExecContext
        {
            public MpsDebuggerContext(MpsExecContext other) : base(other)
            {
            }

            public MpsDebuggerContext(MpsContext owner, MpsFolder scope) : base(owner, scope)
            {
            }
        }

        /// <summary>The variables and macros seen from a folder: its own, then each folder's above, then the engine's.</summary>
        private class ScopeStore : IAseVariableStore, IAseMacroStore
        {
            private readonly MpsContext _owner;
            private readonly MpsFolder _scope;

            /// <summary>
            /// A ScopeStore is built fresh for each lookup, so it reflects the scope and folder
            /// tree at the moment of the call.
            /// </summary>
            public ScopeStore(MpsContext owner, MpsFolder scope)
            {
                _owner = owner;
                _scope = scope;
            }

            private IEnumerable<MpsVariableStore> Stores()
            {
                // Walks FirstParent up from _scope, yielding only MpsFolders that have variables.
                // Other folders in the chain are passed over, not treated as an end.
                for (DataFolder folder = _scope; folder != null; folder = folder.FirstParent)
                {
                    MpsFolder mpsFolder = folder as MpsFolder;
                    if (mpsFolder != null && mpsFolder.HasVariables)
                        yield return mpsFolder.VariableStore;
                }
            }

            /// <summary>
            /// The nearest folder that defines varName wins, so a page's score hides its project's
            /// score. The engine is asked last, and the result is null when nothing holds the name.
            /// </summary>
            public AseVarRef GetVariable(string varName)
            {
                foreach (MpsVariableStore store in Stores())
                {
                    AseVarRef varRef = store.GetVariable(varName);
                    if (varRef != null)
                        return varRef;
                }
                return (_owner._engine != null) ? _owner._engine.GetVariable(varName) : null;
            }

            /// <summary>
            /// Assigns in the nearest folder that already holds varName. A name no folder holds
            /// goes to the engine, so this path never creates a new variable in a folder store.
            /// </summary>
            public IAseVariableStore SetVariable(string varName, AseVariable var)
            {
                foreach (MpsVariableStore store in Stores())
                {
                    if (store.HasVariable(varName))
                        return store.SetVariable(varName, var);
                }
                return (_owner._engine != null) ? _owner._engine.SetVariable(varName, var) : null;
            }

            public IEnumerable<AseVarRef> GetVariablesEnumerator()
            {
                // Names are compared ignoring case, so among variables whose names differ only in
                // case, only the nearest one is listed.
                HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (MpsVariableStore store in Stores())
                {
                    foreach (AseVarRef varRef in store.GetVariablesEnumerator())
                        if (seen.Add(varRef.Name)) yield return varRef;
                }
                if (_owner._engine != null)
                {
                    foreach (AseVarRef varRef in _owner._engine.GetVariablesEnumerator())
                        if (seen.Add(varRef.Name)) yield return varRef;
                }
            }

            /// <summary>
            /// Unlike the variable search, every MpsFolder is asked, whether or not it has
            /// variables, and the engine is never asked. The found macro is compiled again on each
            /// lookup.
            /// </summary>
            public bool GetMacro(string name, out AstNode execNode, out AseParamInfo[] paramArray)
            {
                execNode = null;
                paramArray = null;
                for (DataFolder folder = _scope; folder != null; folder = folder.FirstParent)
                {
                    MpsFolder mpsFolder = folder as MpsFolder;
                    MpsMacro macro = (mpsFolder != null) ? mpsFolder.GetMacro(name) : null;
                    if (macro != null)
                    {
                        execNode = macro.Compile(_owner._evaluator);
                        paramArray = macro.Params;
                        return true;
                    }
                }
                return false;
            }
        }

        private readonly MpsManager _manager;
        private readonly AseEngine _engine;
        /// <summary>
        /// A single evaluator is shared by every context this class creates and is used to compile
        /// scripts and macros.
        /// </summary>
        private readonly AseEvaluator _evaluator = new AseEvaluator();
        private MpsPage _currentPage;
        /// <summary>
        /// Holds the history entries and the index of the entry shown. An index of -1 means the
        /// history is empty, and entries after _historyPos are the forward pages.
        /// </summary>
        private readonly List<PageStackItem> _history = new List<PageStackItem>();
        private int _historyPos = -1;

        public MpsContext(MpsManager manager, AseEngine engine, MainWindow mainWindow)
        {
            _manager = manager;
            _engine = engine;
            MainWindow = mainWindow;
        }

        public MainWindow MainWindow { get; set; }
        public MpsManager ProjectManager { get { return _manager; } }
        public MpsProject RootProject { get { return (_manager != null) ? _manager.RootProject : null; } }
        public MpsMediaCacheManager MediaManager { get { return (_manager != null) ? _manager.MediaManager : null; } }
        public AseEvaluator Evaluator { get { return _evaluator; } }

        #region Scope

        /// <summary>The page the project is at: the one set last, else the main window's.</summary>
        public MpsPage CurrentPageRecord
        {
            get
            {
                if (_currentPage != null)
                    return _currentPage;
                Page page = (MainWindow != null) ? MainWindow.CurrentPage : null;
                return (page != null) ? page.PageRecord : null;
            }
        }

        public void SetCurrentPage(MpsPage page)
        {
            _currentPage = page;
        }

        /// <summary>
        /// Gives the current page as a folder scope, falling back to the root project when no page
        /// is known. It is null only when there is no root either.
        /// </summary>
        private MpsFolder CurrentScope
        {
            get { return (MpsFolder)CurrentPageRecord ?? RootProject; }
        }

        /// <summary>Where the script running now stands, else the current page.</summary>
        private MpsFolder ActiveScope
        {
            get
            {
                // CurExecContext is the script being run now; Run sets it around each immediate
                // evaluation. A non-Mps context, or one without a Scope, falls back to the current
                // page.
                MpsExecContext running = CurExecContext as MpsExecContext;
                return (running != null && running.Scope != null) ? running.Scope : CurrentScope;
            }
        }

        /// <summary>The page of the object an event comes from, else the current page.</summary>
        private MpsFolder ScopeOf(EventObjectSetting[] settings)
        {
            // Only ThisObject settings holding an Atom count. The atom itself if it is a Page,
            // else its page, decides the scope once that page has a PageRecord, and the first such
            // setting wins.
            if (settings != null)
            {
                foreach (EventObjectSetting setting in settings)
                {
                    PelteMex.Atom.Atom atom = setting.Value as PelteMex.Atom.Atom;
                    if (setting.Type != EventObjectType.ThisObject || atom == null)
                        continue;
                    Page page = atom as Page ?? atom.PageOf();
                    if (page != null && page.PageRecord != null)
                        return page.PageRecord;
                }
            }
            return CurrentScope;
        }

        #endregion

        #region Running scripts

        public AseUpdateResult Execute(List<EventQueueItem> eventQueue)
        {
            // A null or empty queue runs nothing and passes no context to Start.
            if (eventQueue == null || eventQueue.Count == 0)
                return AseUpdateResult.NoUpdate;
            // The scope and the interrupt type come from the first queued event only; the later
            // events run in that same context.
            MpsExecContext context = new MpsExecContext(this, ScopeOf(eventQueue[0].Settings));
            ScriptEvent first = eventQueue[0].Event;
            AseInterruptType interruptType = (first != null) ? first.GetExecInterruptType() : AseInterruptType.None;
            context.UseMacros();
            AseUpdateResult result = context.Execute(eventQueue, interruptType);
            // Any result other than Error passes the context to Start. After an Error the context
            // is dropped.
            if (result != AseUpdateResult.Error)
                Start(context);
            return result;
        }

        public AseUpdateResult Execute(ScriptEvent scriptEvent, EventObjectSetting[] settings)
        {
            return Execute(new List<EventQueueItem> { new EventQueueItem(scriptEvent, settings) });
        }

        public object Evaluate(ScriptEvent scriptEvent, MpsFolder scope)
        {
            return Evaluate(scriptEvent, scope, null);
        }

        /// <summary>Runs an event's script to its end at once, seen from scope (or where the event comes from), and gives its value.</summary>
        public object Evaluate(ScriptEvent scriptEvent, MpsFolder scope, EventObjectSetting[] settings)
        {
            // A null event gives a null node, which the private Evaluate turns into a null result
            // without running anything.
            AstNode node = (scriptEvent != null) ? scriptEvent.Compile(_evaluator) : null;
            // An explicit scope takes priority over the one found from settings.
            return Evaluate(node, scope ?? ScopeOf(settings), settings);
        }

        /// <summary>Works out an expression (or runs a script) at once and gives its value.</summary>
        public object Evaluate(string script, MpsFolder scope, EventObjectSetting[] settings)
        {
            return Evaluate(Compile(script), scope ?? ScopeOf(settings), settings);
        }

        /// <summary>Works out an expression where a script stands, for the debugger, which never stops it.</summary>
        public object Evaluate(string expression, MpsExecContext where)
        {
            if (where == null)
                return null;
            // The debugger context copies Owner and Scope from where. Settings are passed as null
            // because Run skips them for debugger contexts.
            return Run(new MpsDebuggerContext(where), Compile(expression), null);
        }

        private AstNode Compile(string script)
        {
            if (string.IsNullOrEmpty(script))
                return null;
            // The text is tried as an expression first; only when that yields null is it compiled
            // as a whole script.
            return _evaluator.EvaluateExpression(script) ?? _evaluator.EvaluateScript(script);
        }

        private object Evaluate(AstNode node, MpsFolder scope, EventObjectSetting[] settings)
        {
            if (node == null)
                return null;
            // Each immediate evaluation gets a fresh context on the given scope.
            return Run(new MpsExecContext(this, scope), node, settings);
        }

        /// <summary>Runs node in context at once, with context as the one running, and gives its value.</summary>
        private object Run(MpsExecContext context, AstNode node, EventObjectSetting[] settings)
        {
            // CurExecContext is saved and restored in finally. During the run, ActiveScope and
            // variable lookups follow this context's scope, and they switch back afterwards even
            // when the evaluation throws.
            AseContext prev = CurExecContext;
            CurExecContext = context;
            try
            {
                context.UseMacros();
                // The debugger's context shares the objects of the one it stands in for, so it
                // leaves them as they are.
                return (context is MpsDebuggerContext) ? context.Evaluate(this, node) : context.Evaluate(this, node, settings);
            }
            finally
            {
                CurExecContext = prev;
            }
        }

        /// <summary>Stops every running script but keep.</summary>
        public void StopAll(AseContext keep)
        {
            // Loops over a copy from ToArray because Remove changes the list being looped over. A
            // null keep stops every script.
            foreach (AseContext context in ToArray())
            {
                if (context != keep)
                {
                    context.Stop();
                    Remove(context);
                }
            }
        }

        #endregion

        #region Variables

        public AseVarRef GetVariable(string varName)
        {
            // Each call searches from ActiveScope, so the same name can resolve to different
            // variables depending on which script is running.
            return new ScopeStore(this, ActiveScope).GetVariable(varName);
        }

        public IAseVariableStore SetVariable(string varName, AseVariable var)
        {
            return new ScopeStore(this, ActiveScope).SetVariable(varName, var);
        }

        public IEnumerable<AseVarRef> GetVariablesEnumerator()
        {
            return new ScopeStore(this, ActiveScope).GetVariablesEnumerator();
        }

        public bool GetMacro(string name, out AstNode execNode, out AseParamInfo[] paramArray)
        {
            return new ScopeStore(this, ActiveScope).GetMacro(name, out execNode, out paramArray);
        }

        /// <summary>Splits "..\Activity\score" into the folder it names and the variable name.</summary>
        private MpsFolder SplitVariablePath(string path, out string varName)
        {
            // varName starts as the whole path, so a path with no separator still yields its name.
            varName = path;
            if (string.IsNullOrEmpty(path))
                return null;
            // Splits at the last backslash or slash. For example, "..\Activity\score" gives
            // varName "score" and the folder path "..\Activity", which GetFolderRelative resolves.
            // "\score" gives an empty folder path and so the root project, and "score" alone gives
            // the current scope.
            int sep = path.LastIndexOfAny(new[] { '\\', '/' });
            if (sep < 0)
                return CurrentScope;
            varName = path.Substring(sep + 1);
            string folderPath = path.Substring(0, sep);
            return (folderPath.Length == 0) ? RootProject : GetFolderRelative(folderPath);
        }

        public AseVarRef GetVariableRelative(string path)
        {
            string varName;
            MpsFolder folder = SplitVariablePath(path, out varName);
            // The search then walks up from that folder, so a variable defined above it is found
            // too.
            return (folder != null) ? new ScopeStore(this, folder).GetVariable(varName) : null;
        }

        public IAseVariableStore SetVariableRelative(string path, object value)
        {
            string varName;
            MpsFolder folder = SplitVariablePath(path, out varName);
            return (folder != null) ? new ScopeStore(this, folder).SetVariable(varName, AseVariable.FromValue(value)) : null;
        }

        /// <summary>Sets the initial value of the variable a path names, in the nearest store that holds it.</summary>
        public bool SetVariableInitRelative(string path, object value)
        {
            string varName;
            // Unlike SetVariableRelative, this never falls back to the engine. It moves up only
            // while SetInitialValue returns false, that is, past each folder that does not take
            // the name.
            for (DataFolder folder = SplitVariablePath(path, out varName); folder != null; folder = folder.FirstParent)
            {
                MpsFolder mpsFolder = folder as MpsFolder;
                if (mpsFolder != null && mpsFolder.HasVariables && mpsFolder.VariableStore.SetInitialValue(varName, AseVariable.FromValue(value)))
                    return true;
            }
            return false;
        }

        public void ResetAllVariables(bool resetSavedVars)
        {
            if (RootProject != null)
                RootProject.ResetAllVariables(resetSavedVars);
        }

        public bool SaveAllPersistentVariables()
        {
            // With no root project there is nothing to save, which counts as success.
            return RootProject == null || RootProject.SaveAllPersistentVariables();
        }

        #endregion

        #region Finding pages and folders

        /// <summary>The folder a path names, from the current page's folder, or from the root project when it starts with a separator.</summary>
        public MpsFolder GetFolderRelative(string path)
        {
            if (string.IsNullOrEmpty(path) || RootProject == null)
                return null;
            MpsPage page = CurrentPageRecord;
            // Paths are read from the page's parent folder, not from the page itself. With no
            // page, or a page without a parent, the root project is the base.
            DataFolder from = (page != null && page.FirstParent != null) ? page.FirstParent : RootProject;
            return from.GetRecordRelative(path) as MpsFolder;
        }

        /// <summary>
        /// The page a path names, as the script editor's page browser writes it from the page the
        /// script is on (GetRelativePathName, as "..\Cats"), else as GetFolderRelative finds it.
        /// </summary>
        public MpsPage GetPageRelative(string path)
        {
            // The script's page is tried as the base first, so paths written from the page
            // resolve. Only when that finds no page, or the scope is not a page, is the path read
            // through GetFolderRelative.
            MpsPage page = ActiveScope as MpsPage;
            return (page != null ? page.GetRecordRelative(path) as MpsPage : null) ?? GetFolderRelative(path) as MpsPage;
        }

        public MpsProject GetProjectRelative(string path)
        {
            return GetFolderRelative(path) as MpsProject;
        }

        public MpsPage GetPage(int pageID)
        {
            return (RootProject != null) ? RootProject.GetPage(pageID) : null;
        }

        public MpsPage GetPage(string pagePath)
        {
            return GetPageRelative(pagePath);
        }

        public MpsProject GetProject(int projectID)
        {
            MpsProject root = RootProject;
            if (root == null)
                return null;
            // The root is matched by its own RecordID before its GetProject is asked.
            return (root.RecordID == projectID) ? root : root.GetProject(projectID);
        }

        public MpsProject GetProject(string projectPath)
        {
            return GetProjectRelative(projectPath);
        }

        public string GetPagePath(int pageID)
        {
            MpsPage page = GetPage(pageID);
            return (page != null) ? page.GetFullPathName() : null;
        }

        /// <summary>The pages beside the current one, in their folder's order.</summary>
        private List<MpsPage> SiblingPages(out int index)
        {
            // index stays -1 when there is no current page or when it is not among the listed
            // pages.
            index = -1;
            List<MpsPage> pages = new List<MpsPage>();
            MpsPage current = CurrentPageRecord;
            DataFolder folder = (current != null) ? current.FirstParent : RootProject;
            if (folder == null)
                return pages;
            foreach (DataRecord rec in folder)
            {
                MpsPage page = rec as MpsPage;
                // Gadgets are MpsPages but are left out, so next and previous skip over them.
                if (page == null || page is MpsGadget)
                    continue;
                if (page == current)
                    index = pages.Count;
                pages.Add(page);
            }
            return pages;
        }

        public MpsPage PageNext()
        {
            int index;
            List<MpsPage> pages = SiblingPages(out index);
            // With pages A, B, C and current B (index 1), the result is C. Current C gives null,
            // and so does an unknown current (index -1).
            return (index >= 0 && index + 1 < pages.Count) ? pages[index + 1] : null;
        }

        public MpsPage PagePrevious()
        {
            int index;
            List<MpsPage> pages = SiblingPages(out index);
            // An index of 0 or -1 gives null, so the first page has no previous page.
            return (index > 0) ? pages[index - 1] : null;
        }

        public MpsPage PageFirst()
        {
            int index;
            List<MpsPage> pages = SiblingPages(out index);
            // First and last don't need the current page to be in the list. With no current page,
            // the root project's own pages are used.
            return (pages.Count > 0) ? pages[0] : null;
        }

        public MpsPage PageLast()
        {
            int index;
            List<MpsPage> pages = SiblingPages(out index);
            return (pages.Count > 0) ? pages[pages.Count - 1] : null;
        }

        #endregion

        #region Page history

        /// <summary>Records a page opened; the pages ahead of the current one are dropped.</summary>
        public void PushPage(MpsPage page)
        {
            if (page == null)
                return;
            // Drops the forward entries. With 4 entries and _historyPos 1, RemoveRange(2, 2)
            // removes entries 2 and 3, and the new page is then added at index 2. On an empty
            // history _historyPos is -1, so RemoveRange(0, 0) removes nothing.
            _history.RemoveRange(_historyPos + 1, _history.Count - _historyPos - 1);
            _history.Add(new PageStackItem(page));
            _historyPos = _history.Count - 1;
        }

        public bool HasPageBack()
        {
            // The first entry has nothing before it, so going back needs a position of at least 1.
            return _historyPos > 0;
        }

        public bool HasPageForward()
        {
            // This is false on an empty history, since -1 < -1 fails.
            return _historyPos < _history.Count - 1;
        }

        public MpsPage PageBack()
        {
            if (!HasPageBack())
                return null;
            // The position moves before GetPage is asked, so the step counts whatever GetPage
            // returns.
            _historyPos--;
            return GetPage(_history[_historyPos].PageId);
        }

        public MpsPage PageForward()
        {
            if (!HasPageForward())
                return null;
            _historyPos++;
            return GetPage(_history[_historyPos].PageId);
        }

        /// <summary>The pages PageBack would go to, the nearest first.</summary>
        public HistoryStackItem[] GetBackPages()
        {
            List<HistoryStackItem> items = new List<HistoryStackItem>();
            // Walks down from the entry before the current one. With entries 0 to 3 and
            // _historyPos 2, the result is entries 1 then 0.
            for (int i = _historyPos - 1; i >= 0; i--)
                items.Add(_history[i]);
            return items.ToArray();
        }

        public HistoryStackItem[] GetForwardPages()
        {
            List<HistoryStackItem> items = new List<HistoryStackItem>();
            for (int i = _historyPos + 1; i < _history.Count; i++)
                items.Add(_history[i]);
            return items.ToArray();
        }

        public void ClearPagehistory()
        {
            _history.Clear();
            _historyPos = -1;
        }

        #endregion

        #region Media references of scripts

        /// <summary>Counts, under refPath, the embedded media a script names.</summary>
        public void IncrementScriptReferences(string script, string refPath)
        {
            if (string.IsNullOrEmpty(script))
                return;
            // The text is parsed as a full script with the shared evaluator, and nothing is
            // counted when MediaManager is null.
            IncrementScriptReferences(MediaManager, _engine, _evaluator.EvaluateScript(script), refPath);
        }

        /// <summary>Counts, under refPath, the embedded media the text values of a script tree name.</summary>
        public static void IncrementScriptReferences(MpsMediaCacheManager mediaManager, AseEngine engine, AstNode node, string refPath)
        {
            // Static, taking the manager and the tree directly. A null manager or a null node ends
            // this branch of the walk.
            if (mediaManager == null || node == null)
                return;
            AstLiteral literal = node as AstLiteral;
            if (literal != null)
            {
                // Every non-empty string literal in the tree is passed to AddReference with
                // refPath. The walk is depth-first and also visits a literal's children.
                string text = literal.Value as string;
                if (!string.IsNullOrEmpty(text))
                    mediaManager.AddReference(text, refPath);
            }
            foreach (AstNode child in node.Children)
                IncrementScriptReferences(mediaManager, engine, child, refPath);
        }

        #endregion
    }
}
