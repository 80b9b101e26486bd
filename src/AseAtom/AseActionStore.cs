/*
 * Reports actions through a caller-supplied callback: first the built-in code items held by the
 * base generator, then each function from the function store. Each function's flags come from its
 * return type and its tag.
 */
using PelteMex.AseActionCommon;
using PelteMex.AseCodeGenerator;
using PelteMex.AseCore.Base;

namespace PelteMex.AseAtom
{
    public class AseActionStore : AseCodeGen, IActionStore
    {
        public AseActionStore(IAseFunctionInfoStore funcStore)
            : base(funcStore)
        { }

        public void EnumActions(ActionEnumDelegate callback, bool isPowerUser)
        {
            if (callback == null)
                return;

            for (int i = 0; i < _codeItems.Count; ++i)
            {
                // Built-in code items are always flagged Builtin|LH and are never filtered by the
                // Hidden or PowerUser checks below.
                var codei = _codeItems[i];
                callback(codei.Name, codei.Description, codei.GetPrototypeString(false), codei.GetUID(), 
                    codei.Categories, ActionFlags.Builtin | ActionFlags.LH, codei);
            }

            _funcStore.EnumFunctions(delegate(AseFunctionInfo info)
            {
                // A void return gives Function|LH|NonConditional; any other return type gives
                // Function|LH|Conditional|RH.
                ActionFlags flags = ActionFlags.Function | ActionFlags.LH | (info.ReturnParam.Type == typeof(void) ? ActionFlags.NonConditional : ActionFlags.Conditional | ActionFlags.RH);
                if (info.Tag != null)
                {
                    // When Tag is set it must hold an ActionFlags value, because it is cast
                    // directly; its bits are added to the computed ones.
                    ActionFlags userFlags = (ActionFlags)info.Tag;
                    flags |= userFlags;
                }

                // Hidden functions are never reported, and PowerUser ones only when isPowerUser is
                // true. For example, Tag = PowerUser with isPowerUser false skips the function.
                if ((flags & ActionFlags.Hidden) != 0 ||
                    ((flags & ActionFlags.PowerUser) != 0 && !isPowerUser))
                    return;

                callback(info.Name, info.Description, info.GetPrototypeString(false), info.GetUID(), info.Categories, flags, info);
            });
        }
    }
}
