/*
 * Defines a menu entry that sizes itself from its text and image, and a plain holder for the data
 * of one drop-down entry.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using PelteMex.WinControls;

namespace SymbolEditor
{
    public class SymEdMenuItem : DvMenuItem
    {
        public SymEdMenuItem(string text, Image image, object tag, EventHandler selected, DvMenuItemType type)
            : base(text, image, tag, type)
        {
            if (selected != null)
                Selected += selected;
        }

        /// <summary>
        /// The width is three margins placed around the image slot and the text, which is measured
        /// in the system menu font.
        /// </summary>
        public override int GetWidth(Graphics g)
        {
            Size sz = WinControl.MeasureText(g, Text, SystemFonts.MenuFont);
            return Margin + ImageSize + Margin + sz.Width + Margin;
        }
    }

    public class SymEdDropdownItem
    {
        public string Text;
        public Image Image;
        public bool CanDrag;
        public EventHandler Selected;
        public object Tag;

        /// <summary>
        /// Works like the three-argument form and also stores a selection handler; CanDrag stays
        /// false.
        /// </summary>
        public SymEdDropdownItem(string text, Image image, object tag, EventHandler selected)
            : this(text, image, tag, false)
        {
            Tag = tag;
            Selected = selected;
        }

        public SymEdDropdownItem(string text, Image image, object tag)
            : this(text, image, tag, false)
        {
        }

        /// <summary>
        /// The other two constructors chain here with canDrag false.
        /// </summary>
        public SymEdDropdownItem(string text, Image image, object tag, bool canDrag)
        {
            Text = text;
            Image = image;
            CanDrag = canDrag;
            Tag = tag;
        }
    }
}
