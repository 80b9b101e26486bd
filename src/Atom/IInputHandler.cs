/*
 * Declares the callbacks an input receiver implements: Windows Forms mouse, keyboard and
 * drag-and-drop events, system-button presses, selection notices and a repaint call that passes a
 * drawing context and the rectangle to draw.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using PelteMex.Core; // AtomDC

namespace PelteMex.Atom
{
    public interface IInputHandler
    {
		void OnMouseDown(MouseEventArgs e);
		void OnMouseMove(MouseEventArgs e);
		void OnMouseUp(MouseEventArgs e);
		void OnMouseDoubleClick(MouseEventArgs e);
		void OnMouseWheel(MouseEventArgs e);
		/// <summary>
		/// The OnSelectType value says which phase of the selection this call reports.
		/// </summary>
		void OnSelect(OnSelectType type, Atom selected, int id, MouseEventArgs e);
		void OnKeyDown(KeyEventArgs e);
		void OnKeyUp(KeyEventArgs e);
		void OnKeyPress(KeyPressEventArgs e);
		void OnDragEnter(DragEventArgs e);
		void OnDragOver(DragEventArgs e);
		void OnDragDrop(DragEventArgs e);
		void OnDragLeave(EventArgs e);
        void OnSysButtonDown(SysButton eBtn);
        void OnSysButtonUp(SysButton eBtn);
        void OnScreenUpdate(AtomDC dc, Rectangle rect);
   }
}
