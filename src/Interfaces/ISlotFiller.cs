/*
 * Slot fillers are one of three SlotFillerType kinds and persist either as XML through IExportable
 * or as binary through LoadFiller and SaveFiller, which report success as a bool.
 */
using System;
using System.IO;

namespace PelteMex.Interfaces
{
    public enum SlotFillerType
    {
        String,
        Search,
        Slot
    }

    public interface ISlotFiller : IExportable
    {
        SlotFillerType Type { get; }

        bool LoadFiller(BinaryReader br);
        bool SaveFiller(BinaryWriter bw);
        int GetFillerSize();
        bool SameAs(ISlotFiller otherFiller);
        string BestString { get;}
    }
}
