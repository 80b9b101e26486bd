using PelteMex.Core; // ObjectCollectionBase<F>
using System.Drawing;
using ProjectSys; // MpsFolder

namespace PelteMex.Atom
{
    // An interface to be used by AtomGroup and Page, 
    // classes which could contain scripts and raise events.
    public interface IScriptEventOwner
    {
        string Name { get; }

        string FriendlyObjectName { get; }

        /// <summary>
        /// Events holds the scripts; SupportedEventTypes is a flag mask limiting which
        /// ScriptEventType values are raised.
        /// </summary>
        ScriptEvents Events { get; }

        ScriptEventType SupportedEventTypes { get; }

        ScriptEventType DefaultEventType { get; }

        MpsFolder ProjectFolder { get; }

        string GetRefPath();

        Bitmap CreateBitmap();
   }
}
