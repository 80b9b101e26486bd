/*
 * Builds the script engine for screens: it adds the base built-ins, then registers screen-object
 * wrappers, system, media, style and dictionary types with the function table, giving most of them
 * a script type name. AseType, AtomSystem, AudioVideoActions, AtomPerfEvent and DictionaryActions
 * get null type info.
 */
using PelteMex.AseCore.Base;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Engine;
using PelteMex.Atom;

namespace PelteMex.AseAtom
{
    public class AseAtomEngine : AseEngine
    {
        /// <summary>
        /// The macro store goes to the base engine unchanged; the whole function table is filled in
        /// here, so it is complete once construction returns.
        /// </summary>
        public AseAtomEngine(IAseMacroStore macroStore)
            : base(macroStore)
        {
            // Runs before the registrations below, so these types are added on top of what
            // AddBuiltIns put in the table.
            AddBuiltIns();
            
            // The bool argument and type names are passed to FunctionTable.Add; the names given
            // here are those scripts use.
            FunctionTable.Add(typeof(AseType), true, null);
            FunctionTable.Add(typeof(AtomSystem), true, null);
            // Script names differ from class names, e.g. AtomRef is ScreenObject and AtomVideoRef
            // is MediaControl.
            FunctionTable.Add(typeof(AtomRef), true, new AseTypeInfo("ScreenObject"));
            FunctionTable.Add(typeof(AtomButtonRef), true, new AseTypeInfo("Button"));
            FunctionTable.Add(typeof(AtomLabelRef), true, new AseTypeInfo("Label"));
            FunctionTable.Add(typeof(AtomLineRef), true, new AseTypeInfo("Line"));
            FunctionTable.Add(typeof(AtomPageRef), true, new AseTypeInfo("Page"));
            FunctionTable.Add(typeof(AtomMessageWindowRef), true, new AseTypeInfo("MessageWindow"));
            FunctionTable.Add(typeof(AtomSymbolRef), true, new AseTypeInfo("Symbol"));
            FunctionTable.Add(typeof(AtomVideoRef), true, new AseTypeInfo("MediaControl"));
            FunctionTable.Add(typeof(AtomVocabularyListRef), true, new AseTypeInfo("VocabularyListBox"));
            FunctionTable.Add(typeof(AtomTabControlRef), true, new AseTypeInfo("TabControl"));
            FunctionTable.Add(typeof(AtomSystemKeyboard), true, new AseTypeInfo("SystemKeyboard"));
            FunctionTable.Add(typeof(AseSpeechStyle), true, new AseTypeInfo("SpeechStyle"));
            FunctionTable.Add(typeof(AseFont), true, new AseTypeInfo("Font"));
            FunctionTable.Add(typeof(AudioVideoActions), true, null);
            FunctionTable.Add(typeof(AtomCheckboxRef), true, new AseTypeInfo("Checkbox"));
            FunctionTable.Add(typeof(AtomPerfEvent), true, null);
            FunctionTable.Add(typeof(AtomSearchBoxRef), true, new AseTypeInfo("SearchBox"));
            FunctionTable.Add(typeof(AtomGroupBoxRef), true, new AseTypeInfo("GroupBox"));
            FunctionTable.Add(typeof(DictionaryActions), true, null);
            // Database access is registered only for power users, and only as the engine is built;
            // a later change of the flag does not affect an existing engine.
            if (LWData.LWDataManager.IsPowerUser)
            {
                // The only registration that depends on state read at construction time.
                FunctionTable.Add(typeof(AseDbConnection), true, new AseTypeInfo("DbConnection"));
            }
        }
    }
}
