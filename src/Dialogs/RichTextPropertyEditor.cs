/*
 * A WinForms property-pane editor that shows a read-only text box and up to three buttons, each
 * visible only when the attached property collection holds the matching property id. Attach stores
 * the collection, sets visibility, fills the text box from the raw text value and looks up an app
 * manager through the property owners. SetControlSize then lays out the visible controls for a
 * given width. The buttons open a rich text dialog, a symbol picker or a symbol image editor, and
 * report results through PropertyValueChanged under the matching id, so Attach has to run before
 * any click.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PelteMex.AppManager;
using PelteMex.DesignerCore.Properties;
using Resources = PelteMex.DesignerCore.Properties.Resources;
using PelteMex.WinControls;
using PelteMex.LWData;

namespace PelteMex.Dialogs {
	/// <summary>
	/// Provides a property pane editor for simple text string properties. 
	/// </summary>
	public class RichTextPropertyEditor : UserControl, IPropertyPaneEditor {
		public event PropertyEditorValueChangedEvent PropertyValueChanged;

		/// <summary>
		/// Keys into the property collection: each id decides whether its control is shown and is
		/// the id carried by the change event that control raises.
		/// </summary>
		public const int RawTextPropId = 0;
		public const int MarkedUpTextPropId = 1;
		public const int SymbolPropId = 2;
		public const int ImagePropId = 3;
		/// <summary>
		/// Virtual so subclasses can resize; the constructor's starting size is 150 + 2 × 25 = 200
		/// wide by 25 high, which SetControlSize later replaces.
		/// </summary>
		protected virtual int TextBoxWidth { get { return 150; } }
		protected virtual Size BtnSize { get { return new Size(25, 25); } }

		private Button _richTxtBtn, _symSearchBtn, _symEditorBtn;
		private TextBoxEx _textBox;
		protected ToolTip _tip;

		bool _showTextBox, _showRichTextBtn, _showSymSearchBtn, _showSymEditorBtn;

		private const int TextBoxHeight = 20;
		PropertyCollection _propCollection;
		private const int MinimumWidthBeforeWrap = 100;
		private AppMngr _appMngr;

		public RichTextPropertyEditor() {
			InitializeComponent();
			Size = new Size(TextBoxWidth + BtnSize.Width * 2, BtnSize.Height);

			_textBox = new TextBoxEx();
			_textBox.Size = new Size(TextBoxWidth, TextBoxHeight);
			_textBox.MouseDown += _textBox_MouseDown;
			// The text box cannot be typed into; a mouse press on it opens the rich text editor
			// instead (see _textBox_MouseDown).
			_textBox.Editable = false;
			_textBox.Cursor = Cursors.Default;
			
			// Rich Text Button
			_richTxtBtn = new Button();
			_richTxtBtn.Size = new Size(BtnSize.Width, BtnSize.Height);
			_richTxtBtn.BackgroundImage = Resources.FontHS;
			_richTxtBtn.BackgroundImageLayout = ImageLayout.Center;
			_richTxtBtn.Click += _richTxtBtn_Click;

			// Symbol Search Button
			_symSearchBtn = new Button();
			_symSearchBtn.Size = new Size(BtnSize.Width, BtnSize.Height);
			_symSearchBtn.BackgroundImage = CoreDialogs.Resources.Search;
			_symSearchBtn.BackgroundImageLayout = ImageLayout.Center;
			_symSearchBtn.Click += _symSearchBtn_Click;

			// Symbol Editor Button
			_symEditorBtn = new Button();
			_symEditorBtn.Size = new Size(BtnSize.Width, BtnSize.Height);
			_symEditorBtn.BackgroundImage = Resources.Edit;
			_symEditorBtn.BackgroundImageLayout = ImageLayout.Stretch;
			_symEditorBtn.Click += _symEditorBtn_Click;

			Controls.Add(_textBox);
			Controls.Add(_richTxtBtn);
			Controls.Add(_symSearchBtn);
			Controls.Add(_symEditorBtn);

			// Each button reads the right edge of the control before it, so these placements must
			// run in this order.
			_textBox.Location = new Point(0, 0);
			_richTxtBtn.Location = new Point(_textBox.Bounds.Right, 0);
			_symSearchBtn.Location = new Point(_richTxtBtn.Bounds.Right, 0);
			_symEditorBtn.Location = new Point(_symSearchBtn.Bounds.Right, 0);

			// Zero delays make tips appear at once, and ShowAlways keeps them working when the
			// form is inactive.
			_tip = new ToolTip();
			_tip.InitialDelay = 0;
			_tip.ReshowDelay = 0;
			_tip.ShowAlways = true;
			_tip.SetToolTip(_richTxtBtn, "Rich Text Editor");
			_tip.SetToolTip(_textBox, "Text");
			_tip.SetToolTip(_symSearchBtn, "Symbol Search");
			_tip.SetToolTip(_symEditorBtn, "Edit Image");
		}

		/// <summary>
		/// Leaves the display as it is; the text box is only filled by Attach and by the rich text
		/// dialog.
		/// </summary>
		public void RefreshValue(PropertyCollection propertyCollection) {}

		/// <summary>
		/// Below 100 pixels the text box takes the whole width and buttons flow beneath it,
		/// wrapping when the next one would overflow. For width 60 with 25-pixel buttons: rich text
		/// at x=0, search at x=25, then 50 + 25 &gt; 60 wraps, so the editor goes to x=0 on the
		/// next row. Hidden buttons still get positions here.
		/// </summary>
		public Size SetControlSize(int availableWidth) {
			Size size = Size.Empty;
			// Counts only visible buttons; used by the wide layout to size the text box.
			int numbtns = 3;

			if (!_showRichTextBtn) numbtns--;
			if (!_showSymSearchBtn) numbtns--;
			if (!_showSymEditorBtn) numbtns--;

			if (availableWidth < MinimumWidthBeforeWrap) {
				_textBox.Width = availableWidth;
				size.Width = _textBox.Width;
				size.Height = _textBox.Height;

				int y = _textBox.Bottom;
				int x = _textBox.Location.X;

				if (_showRichTextBtn) {
					size.Height += _richTxtBtn.Height;
				}

				_richTxtBtn.Location = new Point(x, y);
				x += _richTxtBtn.Width;

				if (x + _richTxtBtn.Width > availableWidth) {
					x = 0;
					y += _richTxtBtn.Height;

					//we wrapped the line, so need to incr the height
					if (_showSymSearchBtn) {
						size.Height += _symSearchBtn.Height;
					}
				}

				_symSearchBtn.Location = new Point(x, y);
				x += _symSearchBtn.Width;

				if (x + _symSearchBtn.Width > availableWidth) {
					x = 0;
					y += _symSearchBtn.Height;

					//we wrapped the line, so need to incr the height
					if (_showSymEditorBtn) {
						size.Height += _symEditorBtn.Height;
					}
				}

				_symEditorBtn.Location = new Point(x, y);
			} else {
				// Wide layout is capped at 300. For width 250 with all three buttons, the text box
				// gets 250 − 75 = 175 and the result is 250 × 25, the larger of the text box and
				// button heights.
				if (availableWidth > 300) availableWidth = 300;
				_textBox.Width = availableWidth - BtnSize.Width * numbtns;
				_richTxtBtn.Location = new Point(_textBox.Right, _textBox.Top);
				// A hidden button is skipped by starting the next one where the hidden one would
				// have started.
				_symSearchBtn.Location = new Point(_showRichTextBtn ? _richTxtBtn.Right : _textBox.Right, _textBox.Top);
				_symEditorBtn.Location = new Point(_showSymSearchBtn ? _symSearchBtn.Right : _symSearchBtn.Left, _textBox.Top);
				size.Width = _textBox.Width + BtnSize.Width * numbtns;
				size.Height = Math.Max(TextBoxHeight, BtnSize.Height);
			}

			// Sets the control's own size and also returns it to the caller.
			Size = size;
			return size;
		}

		protected override void OnGotFocus(EventArgs e) {
			base.OnGotFocus(e);
		}

		private void _textBox_MouseDown(object sender, MouseEventArgs e) {
			_richTxtBtn_Click(this, EventArgs.Empty);
		}

		public virtual Control Attach(PropertyCollection propertyCollection, string displayName) {
			_propCollection = propertyCollection;

			// These flags also drive SetControlSize, so Attach should come before layout.
			_showTextBox = _propCollection.ContainsKey(RawTextPropId);
			_showRichTextBtn = _propCollection.ContainsKey(MarkedUpTextPropId);
			_showSymSearchBtn = _propCollection.ContainsKey(SymbolPropId);
			_showSymEditorBtn = _propCollection.ContainsKey(ImagePropId);

			_textBox.Visible = _showTextBox;
			_richTxtBtn.Visible = _showRichTextBtn;
			_symSearchBtn.Visible = _showSymSearchBtn;
			_symEditorBtn.Visible = _showSymEditorBtn;

			object val = _propCollection.CurrentValue(RawTextPropId);
			// A missing raw text value shows as an empty box.
			_textBox.Text = val != null ? val.ToString() : "";

			// grab app manager from any owner that has MainWindow set
			_appMngr = null;
			// Only the first property of each entry is checked; the search stops at the first
			// owner that is an Atom with a MainWindow. If none qualifies, _appMngr stays null.
			foreach(var propInfo in _propCollection) {
				foreach (var prop in propInfo.Value) {
					if (_appMngr != null)
						break;
					var atom = prop.Owner as Atom.Atom;
					if (atom == null || atom.MainWindow == null)
						break;
					_appMngr = atom.MainWindow.AppMngr;
					break;
				}
				if (_appMngr != null)
					break;
			}

			return this;
		}

		private void OnPropertyValueChanged(string text, int id) {
			OnPropertyValueChanged(text, id, DefaultPropertyChangeFlags);
		}

		/// <summary>
		/// Raises the change only when a handler is attached.
		/// </summary>
		private void OnPropertyValueChanged(string text, int id, PropertyEditorChangeFlag flags) {
			if (PropertyValueChanged != null)
				PropertyValueChanged(this, id, text, flags);
		}


		PropertyEditorChangeFlag DefaultPropertyChangeFlags { get { return PropertyEditorChangeFlag.None; } }

		#region Event Handlers

		/// <summary>
		/// Opens the symbol picker seeded with the current text; on OK the chosen symbol reference
		/// is reported under SymbolPropId.
		/// </summary>
		void _symSearchBtn_Click(object sender, EventArgs e) {
			string txt = _textBox.Text;
			OpenSymbol dlg = new OpenSymbol(_appMngr.AppUI.CurrentWindow.ProjectManager.MediaManager, txt);
			if (txt != null)
				dlg.SelectFirstNonBlank();

			if (dlg.ShowDialog() == DialogResult.OK && PropertyValueChanged != null) {
				PropertyValueChanged(this, SymbolPropId, dlg.CurrentSymbolRef, PropertyEditorChangeFlag.None);
			}
		}

		void _symEditorBtn_Click(object sender, EventArgs e) {
			// Continues only when all four property ids are present and exactly one instance backs
			// the raw text.
			if (_propCollection.Count != 4) {
				return;
			}
			PropertyInstanceList l = _propCollection[RawTextPropId];
			if (l == null || l.Count != 1) {
				return;
			}

			SymbolReference symRef = null;

			// The symbol reference comes from a SmartSym owner or a plain Button owner; any other
			// owner leaves it null, and null is still passed to the image editor.
			Atom.SmartSym sym = l[0].Owner as Atom.SmartSym;
			if (sym == null) { // must be a plain button
				PelteMex.Atom.Button butt = l[0].Owner as Atom.Button;
				if (butt != null) {
					symRef = butt.SymbolRef;
				}
			}
			else {
				symRef = sym.SymbolRef;
			}

			// A null result means nothing changed, so no event is raised.
			var newRef = _appMngr.AppUI.EditSymbolImage(symRef, true);
			if (newRef != null) {
				PropertyValueChanged(this, ImagePropId, newRef, PropertyEditorChangeFlag.None);
			}
		}

		void _richTxtBtn_Click(object sender, EventArgs e) {
			object textElemAsObject = null;
			// The owner of the first default property, if any, is handed to the dialog as context.
			if (_propCollection.Default != null && _propCollection.Default[0] != null) {
				textElemAsObject = _propCollection.Default[0].Owner;
			}
			string markedUpText = (string)_propCollection.CurrentValue(MarkedUpTextPropId);
			
			using (RichTextEditorDialog dialog = new RichTextEditorDialog(_appMngr, markedUpText, true, _appMngr.ActionMngr, null, textElemAsObject)) {
				if (dialog.ShowDialog() == DialogResult.OK) {
					// The box shows the readable form, while the marked-up form is reported, with
					// DataUpdatedSentenceColorWorkAround added to the default flags.
					_textBox.Text = dialog.ReadableText;
					OnPropertyValueChanged(dialog.MarkedUpText, MarkedUpTextPropId, DefaultPropertyChangeFlags |
						PropertyEditorChangeFlag.DataUpdatedSentenceColorWorkAround);
				}
			}

		}
		#endregion

		/// <summary>
		/// Each owned control and the tooltip is disposed and its field nulled, so a second call
		/// skips them; the base class is disposed last.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (_tip != null) {
				_tip.Dispose();
				_tip = null;
			}
			if (_textBox != null) {
				_textBox.Dispose();
				_textBox = null;
			}
			if (_richTxtBtn != null) {
				_richTxtBtn.Dispose();
				_richTxtBtn = null;
			}
			if (_symSearchBtn != null) {
				_symSearchBtn.Dispose();
				_symSearchBtn = null;
			}
			if (_symEditorBtn != null) {
				_symEditorBtn.Dispose();
				_symEditorBtn = null;
			}
			base.Dispose(disposing);
		}
		#region WinForms Designer Helper Code
		/// <summary>
		/// Turns on double-buffered user painting for the whole control.
		/// </summary>
		private void InitializeComponent() {
			this.SuspendLayout();
			// 
			// RichTextPropertyEditor
			//
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
			this.UpdateStyles();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
