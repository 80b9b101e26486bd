/*
 * Symbolate settings a component exposes: label height, top-or-bottom placement, equal widths,
 * which words to pick (SymbolateWordType), a word list, and further properties.
 */
using System.Collections.Generic;
using System.Windows;

namespace PelteMex.Interfaces
{
    public interface IAtomSymbolatable
    {
        int SymbolateHgt { get; set; }
        SymbolateLocation SymbolateLoc { get; set; }
        bool SymbolateAllSameWidth { get; set; }
        PelteMex.LWData.SymbolateWordType SymbolateWhat { get; set; }
        List<string> SymbolateWords { get; set; }
        SymbolateProperties SymbolateProps { get; set; }
    }
}
