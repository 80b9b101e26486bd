/*
 * Runs Atom scripts for screen events, either as a single evaluation or as a queue of events
 * executed one after another. Six named system globals, such as thisObject, are kept in _objects
 * and filled from each event's settings before it runs. Scripts reach them through
 * ContextVarStore, which shadows the shared variable store for those names. For a queue, Execute
 * starts the first item and DoUpdate moves to the next whenever the base engine reports
 * completion. A root context suspends the screen before the first item and resumes it after the
 * last or on a compile error; string values can also be converted to screen object references by
 * name.
 */
using System.Collections.Generic;

using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Compiler;
using PelteMex.AseCore.Engine;
using PelteMex.Atom;

namespace PelteMex.AseAtom
{
    public class AtomContext : AseContext
    {
        /// <summary>
        /// Indexed by (int)EventObjectType in SetObject, so the slot order must match that enum;
        /// index 0 is thisObject.
        /// </summary>
        private ObjectDef[] _objects;
        private AseEvaluator _evaluator;
        private MainWindow _mainWin;
        private IAseVariableStore _varStore;
        private ContextVarStore _contextVarStore;

        private List<EventQueueItem> _queueItems;
        /// <summary>
        /// Index of the running queue item; DoUpdate advances it.
        /// </summary>
        private int _curQueueItem;
        private AseInterruptType _interruptType;

        public override IAseVariableStore SharedVariableStore
        {
            get
            {
                return _varStore;
            }

            set
            {
                // Null falls back to the base _engine store.
                _varStore = value == null ? _engine : value;
            }
        }

        public override string Description
        {
            get
            {
                string desc = null;

                // Null when no queue item is current. Otherwise it is a dotted path such as
                // "Page1.Button1.Click", built from the page, the ThisObject atom and the event
                // name. The page part is left out when the atom is itself a page.
                if (_queueItems != null && _queueItems.Count > 0 && _curQueueItem >= 0 && _curQueueItem < _queueItems.Count)
                {
                    ScriptEvent se = _queueItems[_curQueueItem].Event;
                    EventObjectSetting[] settings = _queueItems[_curQueueItem].Settings;

                    desc = "";
                    // Get atom
                    Atom.Atom atom = null;
                    for (int i = 0; settings != null && i < settings.Length; ++i)
                    {
                        if (settings[i].Type == EventObjectType.ThisObject)
                        {
                            atom = settings[i].Value as Atom.Atom;
                            break;
                        }
                    }

                    if (atom != null)
                    {
                        if (!(atom is Page))
                        {
                            var page = atom.PageOf();
                            if (page != null)
                                desc += page.Name + ".";
                        }

                        desc += atom.Name + ".";
                    }
                    if (se != null)
                        desc += se.Name;
                }

                return desc;
            }
        }

        public Atom.MainWindow MainWindow
        {
            get
            {
                return _mainWin;
            }
            set
            {
                _mainWin = value;
            }
        }

        public AtomRef ThisObject
        {
            get
            {
                // SetObject stores atoms as AtomRef wrappers, so this returns the wrapper, or null
                // when the slot is unset or holds something else.
                return _objects[0]._objRef as AtomRef;
            }
        }

        public object GetObject(string objectName)
        {
            for (int i = 0; i < _objects.Length; ++i)
            {
                // The match ignores case, so "THISOBJECT" finds the thisObject slot; any name
                // outside the six returns null.
                if (string.Compare(_objects[i]._name, objectName, System.StringComparison.OrdinalIgnoreCase) == 0)
                    return _objects[i]._objRef;
            }

            return null;
        }


        class ObjectDef
        {
            public object _objRef;
            public string _name;

            public ObjectDef(object objRef, string name)
            {
                _objRef = objRef;
                _name = name;
            }

            public ObjectDef(ObjectDef def)
            {
                _objRef = def._objRef;
                _name = def._name;
            }
        }

        #region Contructors
        private AtomContext()
            : base((AseEngine)null)
        {
        }

        public AtomContext(AseEngine engine, AseEvaluator evaluator, MainWindow mainWin)
            : base(engine)
        {
            _evaluator = evaluator;
            _mainWin = mainWin;

            // Setup system globals
            _objects = new ObjectDef[] { 
				new ObjectDef(null, "thisObject"), 
				new ObjectDef(null, "dragObject"),
				new ObjectDef(null, "targetObject"),
				new ObjectDef(null, "isMouse"),
				new ObjectDef(null, "isHighLight"),
                new ObjectDef(null, "thisActivityName"),
			};

            // The base store is set to the global-aware ContextVarStore first. Assigning null
            // afterwards points _varStore at the engine, which ContextVarStore uses for every
            // other name.
            _contextVarStore = new ContextVarStore(this);
            base.SharedVariableStore = _contextVarStore;
            SharedVariableStore = null;
        }

        protected AtomContext(AtomContext other)
            : base(other)
        {
            _evaluator = other._evaluator;
            _mainWin = other._mainWin;
            _objects = new ObjectDef[6];
            // The array is new, but its entries are the same ObjectDef instances, so globals set
            // in either context are seen by both.
            for (int i = 0; i < _objects.Length; ++i) _objects[i] = other._objects[i];

            _contextVarStore = other._contextVarStore;
            base.SharedVariableStore = _contextVarStore;
            SharedVariableStore = null;
        }
        #endregion

        #region Public methods
        public AseUpdateResult Execute(List<EventQueueItem> eventQueue, AseInterruptType interruptType)
        {
            // Restarts the queue at its first item; the update loop carries it on through
            // DoUpdate.
            _queueItems = eventQueue;
            _curQueueItem = 0;
            _interruptType = interruptType;
            return ExecCurQueueItem();
        }

        public object Evaluate(AseContextList list, AstNode node, EventObjectSetting[] settings)
        {
            // Setup system globals
            PreExec(settings, false);
            // Globals are set up without suspending the screen, since a single evaluation has no
            // matching resume.
            return this.Evaluate(list, node);
        }
        #endregion


        #region Overrides
        public override void SuspendScreen()
        {
            _mainWin.SuspendDrawing();
            _mainWin.MainWindowHost.SuspendInputMethod();
        }

        public override void ResumeScreen()
        {
            _mainWin.MainWindowHost.ResumeInputMethod(_mainWin.HasChildRectChangedDuringSuspend());
            _mainWin.ResumeDrawing();
        }

        public override void NotifyParentContext()
        {
            // This is kind of hack for this one specific case: Event Queue
            // Event queue is hosted in one root context. Each queue item is
            // is children of this root context. Here we don't want NOTIFY_CHILD
            // exec status be sent up.
            if (_queueItems == null || _curQueueItem >= _queueItems.Count - 1)
                base.NotifyParentContext();
        }
        #endregion

        #region Type conversion overrides
        public override bool CanConvertType(object srcObj, System.Type srcType, bool srcIsThis, System.Type destType)
        {
            if (srcType == typeof(string))
            {
                // For "this", a string names a size/position target (or any script value the
                // colour and font actions work on); otherwise it names a screen
                // object. Both resolve by name through GetScreenObject.
                if (((srcIsThis && (destType == typeof(AseType) || destType == typeof(AseSizePosType) || destType.IsSubclassOf(typeof(AseSizePosType)))) ||
                    (!srcIsThis && (destType == typeof(AtomRef) || destType.IsSubclassOf(typeof(AtomRef))))))
                    return true;
            }
            return base.CanConvertType(srcObj, srcType, srcIsThis, destType);
        }


        public override object ConvertType(object srcObj, System.Type srcType, bool srcIsThis, System.Type destType)
        {
            if (srcType == typeof(string))
            {
                // Must stay in step with CanConvertType: each case accepted there is resolved here
                // by name through GetScreenObject.
                if (((srcIsThis && (destType == typeof(AseType) || destType == typeof(AseSizePosType) || destType.IsSubclassOf(typeof(AseSizePosType)))) ||
                    (!srcIsThis && (destType == typeof(AtomRef) || destType.IsSubclassOf(typeof(AtomRef))))))
                    return AtomRef.GetScreenObject(this, (string)srcObj);
            }
            
            return base.ConvertType(srcObj, srcType, srcIsThis, destType);
        }
        #endregion

        public static AtomRef AtomWrapper(Atom.Atom atom)
        {
            if (atom == null) return null;

            AtomRef obj = null;

            // The first factory that returns non-null wins, so this order sets precedence. An atom
            // that none of them accept gets a plain AtomRef.
            obj = AtomVocabularyListRef.CreateFromAtom(atom);
            if (obj != null) return obj;
            obj = AtomLineRef.CreateFromAtom(atom);
            if (obj != null) return obj;
            obj = AtomLabelRef.CreateFromAtom(atom);
            if (obj != null) return obj;
            obj = AtomButtonRef.CreateFromAtom(atom);
            if (obj != null) return obj;
            obj = AtomMessageWindowRef.CreateFromAtom(atom);
            if (obj != null) return obj;
            obj = AtomTabControlRef.CreateFromAtom(atom);
            if (obj != null) return obj;
            obj = AtomVideoRef.CreateFromAtom(atom);
            if (obj != null) return obj;
            obj = AtomPageRef.CreateFromAtom(atom);
            if (obj != null) return obj;
            obj = AtomMultipleChoiceQuestionRef.CreateFromAtom(atom);
            if (obj != null) return obj;
            obj = AtomCheckboxRef.CreateFromAtom(atom);
            if (obj != null) return obj;
            obj = AtomSymbolRef.CreateFromAtom(atom);
            if (obj != null) return obj;
            obj = AtomSearchBoxRef.CreateFromAtom(atom);
            if (obj != null) return obj;
            obj = AtomGroupBoxRef.CreateFromAtom(atom);
            if (obj != null) return obj;

            return new AtomRef(atom);
        }

        protected virtual void PreExec(EventObjectSetting[] settings, bool doSuspend)
        {
            // Setup system globals
            SetupSysGlobals(settings);
            // Only a root context suspends, so nested contexts leave suspending and resuming to
            // their root.
            if (doSuspend && ParentContext == null)
                SuspendScreen();
        }

        protected override AseUpdateResult DoUpdate()
        {
            AseUpdateResult ret = base.DoUpdate();

            // Only a finished run moves the queue on; any other result is returned with the index
            // unchanged.
            if (ret == AseUpdateResult.Done || ret == AseUpdateResult.NotifyChildrenDone)
            {
                if (_queueItems != null)
                {
                    // If executing a queue, then execute next queue item
                    ++_curQueueItem;
                    if (_curQueueItem < _queueItems.Count)
                    {
                        ret = ExecCurQueueItem();
                    }
                    else
                    {
                        // Clearing the queue marks it finished, so NotifyParentContext and later
                        // updates behave as they do outside a queue.
                        _queueItems = null;
                        if (ParentContext == null)
                            ResumeScreen();
                    }
                }
            }

            return ret;
        }

        protected void SetupSysGlobals(EventObjectSetting[] settings)
        {
            // All six slots are cleared first, so globals from a previous event never carry over
            // into this one.
            for (int i = 0; i < 6; ++i)
                _objects[i]._objRef = null;

            // Reconfigure if we got some settings
            if (settings != null)
            {
                for (int i = 0; i < settings.Length; ++i)
                {
                    SetObject(settings[i].Type, settings[i].Value);
                }
            }
        }

        #region Private methods
        private AseUpdateResult ExecCurQueueItem()
        {
            EventQueueItem qi = _queueItems[_curQueueItem];
            ScriptEvent se = qi.Event;
            // An event that is missing or fails to compile ends the queue with Error; a screen
            // suspended by an earlier item is resumed here.
            AstNode curNode = se == null ? null : se.Compile(_evaluator);
            if (curNode == null)
            {
                // Item 0 suspends the screen in PreExec only after compiling, so a compile failure
                // at item 0 has nothing to resume; later items do.
                if (_curQueueItem > 0)
                {
                    _queueItems = null;
                    if (ParentContext == null)
                        ResumeScreen();
                }
                return AseUpdateResult.Error;
            }

            // Suspension is requested only for item 0 and lasts until the queue ends.
            PreExec(qi.Settings, _curQueueItem == 0);
            return Execute(curNode, _interruptType, null);
        }

        private void SetObject(EventObjectType type, object obj)
        {
            object raw = obj;
            // Screen atoms are stored as their AtomRef wrapper; other values are stored unchanged.
            if (obj != null && obj is Atom.Atom)
                raw = AtomWrapper(obj as Atom.Atom);
            _objects[(int)type]._objRef = raw;
        }
        #endregion

        // Specialized variable store
        class ContextVarStore : IAseVariableStore
        {
            AtomContext _owner;

            public ContextVarStore(AtomContext owner) { _owner = owner; }

            public AseVarRef GetVariable(string varName)
            {
                var obj = FindObject(varName);
                if (obj != null)
                {
                    // Globals shadow store variables of the same name and wrap the value currently
                    // held in the slot.
                    return new AseVarRef(this, varName, new AseSingleVar(obj._objRef));
                }

                return _owner._varStore.GetVariable(varName);
            }

            public IEnumerable<AseVarRef> GetVariablesEnumerator()
            {
                var localEnums = new Dictionary<string, AseVarRef>();
                foreach (var v in _owner._varStore.GetVariablesEnumerator())
                {
                    // Keys are lower-cased, so a global replaces a store variable whose name
                    // differs only in case.
                    localEnums[v.Name.ToLower()] = v;
                }

                for (int i = 0; i < _owner._objects.Length; ++i)
                {
                    var obj = _owner._objects[i];
                    localEnums[obj._name.ToLower()] = new AseVarRef(this, obj._name, new AseSingleVar(obj._objRef));
                }

                foreach(var item in localEnums)
                {
                    yield return item.Value;
                }
            }

            public IAseVariableStore SetVariable(string varName, AseVariable var)
            {
                var obj = FindObject(varName);
                // Assignments to a global name return null and never reach the underlying store.
                if (obj != null) return null;
                return _owner._varStore.SetVariable(varName, var);
            }

            private ObjectDef FindObject(string varName)
            {
                // See if this is a global first
                for (int i = 0; i < _owner._objects.Length; ++i)
                {
                    if (string.Equals(varName, _owner._objects[i]._name, System.StringComparison.OrdinalIgnoreCase))
                        return _owner._objects[i];
                }

                return null;
            }
        }
    }
}
