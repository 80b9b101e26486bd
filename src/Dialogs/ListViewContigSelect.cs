/*
 * Extends ListView only in how it handles selection; the drawing and painting overrides pass
 * straight to the base. On each selection change it takes focus and lets the base raise the event.
 * It then forces a repaint with an empty BeginUpdate and EndUpdate pair followed by Invalidate.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.Dialogs
{
    /// <summary>
    /// Summary description for ListViewContigSelect.
    /// </summary>
    [Description("ListViewContigSelect"), ToolboxBitmap(typeof(ListView))]
    public class ListViewContigSelect : System.Windows.Forms.ListView
    {
        public ListViewContigSelect()
            : base()
        {
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            base.OnDrawItem(e);
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            base.OnDrawSubItem(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            base.OnPaintBackground(pevent);
        }


        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            // Focus is taken before the base call, so SelectedIndexChanged handlers run with the
            // list focused.
            this.Focus();
            base.OnSelectedIndexChanged(e);

            BeginUpdate();
            EndUpdate();

            this.Invalidate();
        }
    }
}
