/*
 * Edits a Label's text in place inside a MessageWindow laid over that label. The constructor picks
 * which properties the pane offers from the label's AutoGrow mode, then sizes, scales and places
 * itself from the label's screen geometry. It also copies the label's symbol settings and markup
 * text, and opens the editor taskbar. While editing, Ctrl+S, Ctrl+O and the Save system button are
 * swallowed. Enter without Shift completes the edit and Escape without Ctrl cancels it, and on
 * Finish any stored justification is written back to the label.
 */
using System;
using System.Collections.Generic;

using System.Xml.XPath;

using System.Windows.Forms;
using System.Drawing;

using PelteMex;
using PelteMex.Themes;
using PelteMex.Core;
using PelteMex.WinControls;

namespace PelteMex.Atom
{
	public class LabelEditor : MessageWindow
	{
		private Label _editLabel;
		private HorizontalJust? _editLabelHorzJust;
		private VerticalJust? _editLabelVertJust;

		/// <summary>
		/// Replacing the label disposes the one held before; the first assignment in the
		/// constructor finds none.
		/// </summary>
		private Label EditLabel { get => _editLabel;
			set
			{
				if (_editLabel != null)
					_editLabel.Dispose ();
				_editLabel = value;
			}
		}

		public override string FriendlyObjectName => "Label";

		private PropertyPaneProperty[] _properties;
		public override System.Collections.IEnumerator GetPropertyEnumerator () => _properties.GetEnumerator ();

		private Pen _drawPen;

		public LabelEditor (MainWindow mainWindow, Label editLabel)
		  : base (mainWindow)
		{
			this.BkgColor = Color.Transparent;

			this.EditLabel = editLabel;

			// A null label or AutoGrow None offers all three properties. Width drops HorzJust,
			// Height drops VertJust, and any other mode, such as Both, leaves only Font.
			if (editLabel == null || editLabel.AutoGrow == AutogrowLabel.None)
				_properties = new PropertyPaneProperty [] {
					new PropertyPaneProperty ("Font", 1),
					new PropertyPaneProperty ("HorzJust", 1000),
					new PropertyPaneProperty ("VertJust", 1000)
				};
			else if (editLabel.AutoGrow == AutogrowLabel.Width)
				_properties = new PropertyPaneProperty [] {
					new PropertyPaneProperty ("Font", 1),
					new PropertyPaneProperty ("VertJust", 1000)
				};
			else if (editLabel.AutoGrow == AutogrowLabel.Height)
				_properties = new PropertyPaneProperty [] {
					new PropertyPaneProperty ("Font", 1),
					new PropertyPaneProperty ("HorzJust", 1000)
				};
			else
				_properties = new PropertyPaneProperty [] {
					new PropertyPaneProperty ("Font", 1)
				};

			this.SetNoScrollBar (true);

			this.SpellMode = MessageWindowSpellMode.ShowAndSuggest;

			// With no label, only the property list, scrollbar and spell settings are applied;
			// sizing, text and taskbar are skipped.
			if (this.EditLabel == null)
				return;

			Rectangle rect = editLabel.ScreenRect;
			// Update label size so it shows text correctly
			this.EditLabel.GetContentExtent (out float width, out float height);
			// Adding 0.5 before truncating rounds to the nearest pixel: 12.4 gives 12, 12.5 gives
			// 13.
			rect.Width = (int)(width + 0.5f);
			rect.Height = (int)(height + 0.5f);

			// Elements 0 and 3 of the screen matrix are its horizontal and vertical scale factors;
			// any shear or rotation terms are not copied.
			this.Scale = new PointF (editLabel.ScreenMatrix.Elements [0], editLabel.ScreenMatrix.Elements [3]);

			// Subtracting the main window's scroll offset moves the label's screen rectangle into
			// the main window's unscrolled client coordinates.
			rect.X -= _mainWindow.Scroll.X;
  			rect.Y -= _mainWindow.Scroll.Y;

			this.Capabilities = Capability.Selectable | Capability.Editable | Capability.Focusable;
			this.Parent = this._mainWindow; // set the parent first so we don't get messed up by resize call
			this.Resize (rect);

			this.SymbolMode = editLabel.SymbolMode;
			this.EditMode = MessageWindowEditMode.PlayAndDesignMode;
			this.SymbolateHgt = editLabel.SymbolateHgt;
			this.SymbolateLoc = editLabel.SymbolateLoc;
			this.SymbolateWhat = editLabel.SymbolateWhat;
			this.SymbolateWords = editLabel.SymbolateWords;
			this.SymbolateAllSameWidth = editLabel.SymbolateAllSameWidth;
			this.InsertText (editLabel.GetText (GetTextType.DocumentMarkup, true, true, true));
			this.MoveCursor (CursorMove.DocumentBegin);

			// Capturing while a button is still held keeps the current press routed here, and
			// EditInPlaceClientContains then reports every point as editable.
			if (Control.MouseButtons != MouseButtons.None)
				this.MouseCapture = true;

			OpenEditorTaskBar ();

			if (editLabel != null)
			{
				// Horizontal justification is disabled for Width and Both, matching the properties
				// left out of the list above.
				if (editLabel.AutoGrow == AutogrowLabel.Width ||
				    editLabel.AutoGrow == AutogrowLabel.Both)
				{
					_editorTaskbar.DisableHJust ();
				}
			}

			// Clearing focus first makes the following assignment a real change even if the editor
			// already had focus.
			this.Focus = false;
			this.Focus = true;
		}

		public override ScriptEventType SupportedEventTypes => ScriptEventType.None;
		public override ScriptEventType DefaultEventType => ScriptEventType.None;

		//================================================

		public override void ClientCursor(Point p, bool bInDesignMode, ref Cursor cursor, ref bool bInEditableArea)
		{
			// Outside the text the cursor and flag are left exactly as the caller passed them.
			if (ClientRect.Contains(p) && EditInPlaceClientContains(p.X, p.Y))
			{
				bInEditableArea = true;
				cursor = Cursors.IBeam;
			}
		}

		//================================================

		public override Atom EditInPlace(EditInPlaceCmd eCmd, Point p)
		{
			// The base handles the command first; only Finish then pushes a stored justification
			// back, and a null field leaves the label's own value.
			Atom ret = base.EditInPlace(eCmd, p);

			switch (eCmd)
			{
				case EditInPlaceCmd.Finish:
					if (_editLabelHorzJust != null)
						EditLabel.HorzJust = (HorizontalJust)_editLabelHorzJust;
					if (_editLabelVertJust != null)
						EditLabel.VertJust = (VerticalJust)_editLabelVertJust;
					break;
			}

			return ret;
		}

		//================================================

		public override void OnKeyPress(KeyPressEventArgs e)
		{
			char c = e.KeyChar;

			// Ctrl+S and Ctrl+O arrive as control characters and are dropped here; every other key
			// goes to the base.
			if (char.IsControl(c))
			{
				CtrlKey ctrlKey = (CtrlKey)c;

				switch (ctrlKey)
				{
					case CtrlKey.S:
					case CtrlKey.O:
						return;
				}
			}

			base.OnKeyPress(e);
		}

		//================================================

		public override void OnSysButtonDown(SysButton eBtn)
		{
			switch (eBtn)
			{
				case SysButton.Save:
					return;
			}

			base.OnSysButtonDown(eBtn);
		}

		//================================================

		public override bool EditInPlaceClientContains(int x, int y)
		{
			// A point counts as outside the text when XYToPosition finds no position for it.
			return (MouseCapture || !OutsideOfText(x, y));
		}

		protected override bool Autoprocessing => false;

		private bool OutsideOfText(int x, int y)
		{
			return (XYToPosition(x, y, false) == null);
		}

		public override bool KeyCompletesEditInPlace(KeyEventArgs e)
		{
			// Shift+Enter does not complete, so it reaches the normal key handling instead.
			return (e.KeyCode == Keys.Return && (Control.ModifierKeys & Keys.Shift) != Keys.Shift);
		}

		public override bool KeyCancelsEditInPlace(KeyEventArgs e)
		{
			return (e.KeyCode == Keys.Escape && (Control.ModifierKeys & Keys.Control) != Keys.Control);
		}

		//================================================

		protected override void OnDraw (AtomDC dc)
		{
			DrawMessageWindow (dc, false);
		}

		protected override void DrawBackground (AtomDC dc)
		{
			// we shouldn't fill the background here because the Atom on which we are being placed
			// may want to place some of its own background here, like the EditStrip
		}

		public override bool VisibleSelection => false;

		/// <summary>
		/// The client area is the whole local rectangle, with no inset.
		/// </summary>
		public override Rectangle ClientRect => LocalRect;

		public override bool AcceptsFocusNow ()
		{
			return true;
		}

		#region IDisposable implementation

		private bool _disposed;
		/// <summary>
		/// The base is disposed first; the flag keeps the pen from being released twice, and the
		/// pen is only released when disposing is true.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Call base class implementation.
			base.Dispose(disposing);

			// Only call if not already Disposed
			if (!_disposed)
			{
				if (disposing)
				{
					// Dispose managed resources.
					if (_drawPen != null)
					{
						_drawPen.Dispose ();
						_drawPen = null;
					}
				}

				_disposed = true;
			}
		}
		#endregion

	}
}
