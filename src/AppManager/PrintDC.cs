/*
 * Device context for printing that draws onto the printer's Graphics object passed in.
 */
using System.Drawing;
using System.Drawing.Printing;
using PelteMex.Core;
using PelteMex.Atom;

namespace PelteMex.AppManager
{
    public class PrintDC : AtomDC
    {
        public PrintDC(Graphics printG) : base()
        {
            _graphics = printG;
        }
    }
}
