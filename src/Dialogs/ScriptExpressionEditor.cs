/*
 * Provides a control for editing a one-line script expression. It paints a title band above the
 * text box and holds OK, Cancel, Help and function-toggle buttons, plus a tab area of operators
 * and of function categories taken from an action manager. Double-clicking an operator or function
 * inserts its text at the caret, and selecting a function fills an info box with a hand-built RTF
 * table of its description, parameters and return value. Return, Escape, Tab, Shift+Tab and the OK
 * and Cancel buttons all come out as one ButtonClicked event. The popup subclass hosts the control
 * in a ToolStripDropDown and re-raises that event after closing it, and its ShowDlg blocks by
 * pumping messages until the drop-down hides.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using PelteMex.AseActionCommon;
using PelteMex.AseActions;
using PelteMex.AseCore.Base;
using PelteMex.CoreDialogs;

namespace PelteMex.Dialogs {
	using AseAction = PelteMex.AseActions.AseAction;
	// =================================================================================
	public partial class ScriptExpressionEditor : UserControl {
		// =================================================================================
		public enum Button {
			/// <summary>
			/// The values passed to ButtonClicked: Ok and Cancel come from the buttons or from
			/// Return and Escape; Next and Prev come from Tab and Shift+Tab in the text box.
			/// </summary>
			Ok,
			Cancel,
			Next,
			Prev
		}
		public delegate void ButtonEventHandler(Button button);

		// -----------------------------------

		// =================================================================================
		// For Automation/Testing
		public string Text {
			// Reads and writes the inner text box rather than the control's own text, so setting
			// this replaces the expression.
			get { return _textBox.Text; }
			set { _textBox.Text = value; }
		}

		public Font Font {
			get { return _textBox.Font; }
			set { _textBox.Font = value; }
		}

		public int SelectionStart {
			get { return _textBox.SelectionStart; }
			set { _textBox.SelectionStart = value; }
		}

		public bool Modified {
			get { return _textBox.Modified; }
		}

		// -----------------------------------

		// =================================================================================
		protected AseActionManager _actionMngr;
		/// <summary>
		/// Created in the constructor and disposed in Dispose after the base control.
		/// </summary>
		protected Font _titleFont;
		protected ToolTip _toolTip;
		/// <summary>
		/// Drawn in the painted band above the text box by the Paint handler.
		/// </summary>
		public string Title;
		/// <summary>
		/// Captured once at construction and used to convert pixel widths into twips when the
		/// function info RTF is built.
		/// </summary>
		private float _dpiX;
		private float _dpiY;

		/// <summary>
		/// Raised for both button clicks and the special keys in the text box; the popup subclass
		/// subscribes through base.ButtonClicked.
		/// </summary>
		public event ButtonEventHandler ButtonClicked;
		// =================================================================================
		public ScriptExpressionEditor() {
			// Must run first, because every later step uses controls that the designer code
			// creates.
			InitializeComponent();

			BackColor = Color.LightSteelBlue;
			_titleFont = new Font("Arial", 10f, FontStyle.Italic | FontStyle.Bold);

			_textBox.KeyDown += new KeyEventHandler(_textBox_KeyDown);

			// Set up the list view
			_operatorList.View = View.Details;
			// Keeps the description column stretched to the list's width whenever the list is
			// resized.
			_operatorList.SizeChanged += new System.EventHandler(_operatorList_SizeChanged);

			// Add the columns
			_operatorList.Columns.Add("Name", 100);
			// The Name column's width of 100 is the same constant that the SizeChanged handler
			// subtracts.
			_operatorList.Columns.Add("Description", 300);

			_toolTip = new ToolTip();
			_toolTip.SetToolTip(_textBox, "Expression string");
			_toolTip.SetToolTip(_okButton, "OK");
			_toolTip.SetToolTip(_cancelButton, "Cancel");
			_toolTip.SetToolTip(_helpButton, "Help");
			_toolTip.SetToolTip(_functionButton, "Show/Hide Functions");


			// Add the operators
			AddOperator("+", "Addition", false);
			AddOperator("-", "Subtraction", false);
			AddOperator("*", "Multiplication", false);
			AddOperator("/", "Division", false);
			AddOperator("^", "Exponent", false);
			AddOperator("%", "Modulus", false);
			AddOperator("AND", "Logical AND", false);
			AddOperator("OR", "Logical OR", false);
			AddOperator("TRUE", "True constant", false);
			AddOperator("FALSE", "False constant", false);
			AddOperator("NULL", "Null (empty) constant", false);
			AddOperator("=", "Equal to", false);
			AddOperator("!=", "Not equal to", false);
			AddOperator("<", "Less than", false);
			AddOperator(">", "Greater than", false);
			AddOperator("<=", "Less than or equal to", false);
			AddOperator(">=", "Greater than or equal to", false);
			// The three bracket entries carry true in their Tag, so a double-click wraps the
			// current selection with the first and second characters instead of inserting the pair
			// with spaces.
			AddOperator("()", "Grouping parenthesis", true);
			AddOperator("[]", "Variable element index", true);
			AddOperator("{}", "Dynamic variable", true);

			// Get the system's font scaling from the display metrics
			using (Graphics g = CreateGraphics()) {
				// Save dpi ratios
				_dpiX = g.DpiX;
				_dpiY = g.DpiY;
			}
		}
		// =================================================================================
		public ScriptExpressionEditor(AseActionManager actionMngr) : this() {
			// Without a manager the category list stays empty, and the category selection handler
			// also returns early when the manager is null.
			_actionMngr = actionMngr;

			if (_actionMngr != null) {
				AddCategories();
			}

		}
		// =================================================================================
		protected override void Dispose(bool disposing){
			// Designer components go first, then the base control; the title font is released last
			// and nulled so a repeated Dispose skips it.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
			if (_titleFont != null) {
				_titleFont.Dispose();
				_titleFont = null;
			}
		}
		// =================================================================================
		public new void Focus() {
			// Hides Control.Focus so that focusing the editor puts the caret in the expression
			// box; a call through a Control reference still reaches the base method.
			_textBox.Focus();
		}
		// =================================================================================
		public new void Show() {
			// Update UI for the function list
			SetupFunctionList();
			// The height is set before showing, so the control appears already sized for the
			// current state of the function toggle.
			base.Show();
		}
		// =================================================================================
		public void EnableFunctions(bool enable){
			_functionButton.Enabled = enable;
			// Turning functions off while they are shown also unchecks the toggle and shrinks the
			// control, so no hidden list stays open.
			if (!enable && _functionButton.Checked){
				_functionButton.Checked = false;
				SetupFunctionList();
			}
		}
		
		// =================================================================================
		protected void SetupFunctionList() {
			// Make sure function page has proper visiblity
			if (_functionButton.Checked) {
				_tabControl.Show();
				// With the designer layout the text box bottom is 25 + 23 = 48, giving 318 with
				// the tab area shown and 53 with it hidden.
				Height = _textBox.Bottom + 270;
			} else {
				_tabControl.Hide();
				Height = _textBox.Bottom + 5;
			}
		}
		// =================================================================================
		private void AddCategories() {
			// Add the unique categories
			foreach (KeyValuePair<string, List<AseActionGroup>> pair in _actionMngr.CategoryLists) {
				// Counts only overloads that return a value, so a category made up only of actions
				// without a return value is never listed.
				int numFunctions = 0;
				foreach (AseActionGroup actionGrp in pair.Value) {
					List<AseAction> actions = actionGrp.OverLoads;
					if (actions != null) {
						foreach (AseAction action in actions) {
							if ((action.Flags & ActionFlags.CF_HasReturnValue) != 0)
								numFunctions++;
						}
					}
				}

				// Because the category list is Sorted, setting index 0 below selects the
				// alphabetically first category, which fills the function list.
				if (numFunctions > 0)
					_functionCategoryList.Items.Add(pair.Key);
			}
			// Nothing is selected if no category has any function that returns a value, because
			// index 0 then does not exist.
			if (_functionCategoryList.Items.Count > 0)
				_functionCategoryList.SelectedIndex = 0;
		}
		// =================================================================================
		private void AddOperator(string name, string desc, bool isBracket) {
			// The Tag stores a boxed bool that the operator double-click handler unboxes to choose
			// between wrapping and plain insertion.
			ListViewItem items = _operatorList.Items.Add(name);
			items.Tag = isBracket;
			items.SubItems.Add(desc);
		}
		// =================================================================================
		private void ScriptExpressionEditor_Paint(object sender, PaintEventArgs e) {
			int width = ClientRectangle.Width;
			// The band ends 3 pixels above the text box; with the text box at Top 25, it is 22
			// pixels tall.
			int height = _textBox.Top - 3;

			// White gradient
			Rectangle rect = new Rectangle(0, 0, width, height);
			// Fades horizontally from white at the left edge to the control's back color at the
			// right edge.
			LinearGradientBrush brush = new LinearGradientBrush(rect,
				Color.White,
				BackColor,
				LinearGradientMode.Horizontal);
			e.Graphics.FillRectangle(brush, rect);

			// Shadow bar
			int y = height - 2;
			// A dark line at height - 2 and a light one directly under it form the shadow between
			// the band and the editing area.
			e.Graphics.DrawLine(Pens.DarkBlue, 0, y, width, y);
			y++;
			e.Graphics.DrawLine(Pens.LightGray, 0, y, width, y);

			// Title text
			e.Graphics.DrawString(Title, _titleFont,
				new SolidBrush(Color.DarkBlue),
				new Point(0, (height - _titleFont.Height) / 2));

			// Protect the edit box
			e.Graphics.SetClip(new Rectangle(0, height, ClientRectangle.Width, ClientRectangle.Height - height));
		}
		// =================================================================================
		private void _functionCategoryList_SelectedIndexChanged(object sender, System.EventArgs e) {
			// Cleared before every early return, so a missing manager or an unselected category
			// leaves the function list empty.
			_functionList.Items.Clear();

			// Make sure we have an Action Mananger
			if (_actionMngr == null)
				return;

			// Get the current category
			int index = _functionCategoryList.SelectedIndex;
			if (index < 0)
				return;

			// Items are the category key strings added by AddCategories, so they look back up into
			// CategoryLists directly.
			string category = (string)_functionCategoryList.Items[index];

			List<AseActionGroup> list;
			if (_actionMngr.CategoryLists.TryGetValue(category, out list)) {
				foreach (AseActionGroup actionGrp in list) {
					List<AseAction> actions = actionGrp.OverLoads;
					if (actions != null) {
						foreach (AseAction action in actions) {
							if ((action.Flags & ActionFlags.CF_HasReturnValue) != 0) {
								// Wrapped so that the list box shows and sorts entries by
								// prototype text through ToString; all overloads that return a
								// value appear.
								_functionList.Items.Add(new AseActionWrapper(action));
							}
						}
					}
				}
			}

			// Change focus back to the expression box
			_textBox.Focus();
		}
		// =================================================================================
		private void _functionList_DoubleClick(object sender, System.EventArgs e) {
			// Get the selected index
			int index = _functionList.SelectedIndex;
			// Double-clicking empty space leaves no selection, so nothing is inserted.
			if (index < 0)
				return;

			// The function list should only contain AseActionWrappers
			AseActionWrapper actionWrapper = _functionList.Items[index] as AseActionWrapper;
			if (actionWrapper == null)
				return;

			// Get the function protoype
			string add = actionWrapper.Action.Prototype;

			// Add the function to the text box
			_textBox.SelectedText = " " + add + " ";

			// Change focus back to the expression box
			_textBox.Focus();
		}
		// =================================================================================
		private void _operatorList_SizeChanged(object sender, System.EventArgs e) {
			// The description column takes whatever width the 100-pixel Name column leaves; for
			// example, a client width of 476 gives 376.
			_operatorList.Columns[1].Width = _operatorList.ClientRectangle.Width - 100;
		}
		// =================================================================================
		private void _operatorList_DoubleClick(object sender, System.EventArgs e) {
			// Get Selected Item
			ListViewItem item = _operatorList.SelectedItems[0];

			// Get is bracket
			bool isBData = (bool)item.Tag;

			// Get information on the selected text
			int selStart = _textBox.SelectionStart;
			// Both values are captured before any insertion, because each SelectedText assignment
			// moves the selection.
			int selLength = _textBox.SelectionLength;

			// Get string to insert
			string strIns = item.Text;

			// If it's a bracket, treat specially
			if (isBData) {
				// No selected text to bracket, insert both brackets
				if (selLength == 0) {
					// With no selection the pair is inserted whole, and the caret is moved between
					// the brackets further down.
					_textBox.SelectedText = strIns;
				} else {
					// Collapsing the selection to its start makes the opening character go in
					// front of the selected text instead of replacing it.
					_textBox.SelectionLength = 0;

					_textBox.SelectedText = strIns[0].ToString();

					// The selection end has moved right by one after the opening character. For
					// example, with "abc" selected at 0 in "abc+d", "(" gives "(abc+d", the caret
					// moves to 4, and ")" gives "(abc)+d".
					_textBox.SelectionStart = selStart + selLength + 1;

					_textBox.SelectedText = strIns[1].ToString();
				}
				// Puts the caret just after the opening character: between the brackets when
				// nothing was selected, or at the start of the wrapped text.
				_textBox.SelectionStart = selStart + 1;
			} else {
				// Insert the operator
				_textBox.SelectedText = " " + strIns + " ";
			}

			// Change focus back to the expression box
			_textBox.Focus();
		}
		// =================================================================================
		private void _textBox_KeyDown(object sender, KeyEventArgs e) {
			// With no subscriber the keys are not suppressed and keep their normal text box
			// behavior.
			if (ButtonClicked == null) 
				return;
				
			if ((e.KeyCode == Keys.Return) || (e.KeyCode == Keys.Escape)) {
				// Suppressing the key press keeps Return and Escape from reaching the text box as
				// characters or beeps.
				e.SuppressKeyPress = true;
				ButtonClicked(e.KeyCode == Keys.Return ? Button.Ok : Button.Cancel);
			} else if (e.KeyCode == Keys.Tab) {
				e.SuppressKeyPress = true;
				// Tab reaches this handler because CodeTextBox does not treat Tab or Shift+Tab as
				// dialog keys.
				ButtonClicked(e.Shift ? Button.Prev : Button.Next);
			}
		}
		// =================================================================================
		private void _tabControl_Selected(object sender, TabControlEventArgs e) {
			// Switching tabs hands the focus straight back to the expression box.
			_textBox.Focus();
		}
		// =================================================================================
		private void _okButton_Click(object sender, System.EventArgs e) {
			if (ButtonClicked != null)
				ButtonClicked(Button.Ok);
		}
		// =================================================================================
		private void _cancelButton_Click(object sender, System.EventArgs e) {
			if (ButtonClicked != null)
				ButtonClicked(Button.Cancel);
		}
		// =================================================================================
		private void _functionButton_Click(object sender, System.EventArgs e) {
			// The check box has already toggled its Checked state by the time Click is raised, so
			// the layout follows the new state.
			SetupFunctionList();
			_textBox.Focus();
		}
		// =================================================================================
		private void _helpButton_Click(object sender, System.EventArgs e) {
			MessageBox.Show("- Entering expressions -\n\n" +
				"Words or Phrases are enclosed in double quotes:\n\"This is Text\"\n\n" +
				"Numbers are entered normally:\n123  or  10.5\n\n" +
				"Variables are entered without quotes:\nwidth  or  x  or  itemNum\n\n" +
				"You can also combine expressions:\n\"Hello my name is \" + userName\n\n" +
				"If the 'userName' variable is set to \"Bob\", then the expression would give:\n\"Hello my name is Bob\"\n",
				"Expression Help",
				MessageBoxButtons.OK,
				MessageBoxIcon.Information);

			_textBox.Focus();
		}
		// =================================================================================
		private void _functionList_SelectedIndexChanged(object sender, System.EventArgs e){
			// Get the selected index
			int index = _functionList.SelectedIndex;
			if (index < 0)
				return;

			// The function list should only contain AseActionWrappers	
			AseActionWrapper actionWrapper = _functionList.Items[index] as AseActionWrapper;
			// Anything other than a wrapper clears the info box rather than leaving an earlier
			// function's details.
			if (actionWrapper == null) {
				richTextBoxActionInfo.Text = string.Empty;
				return;
			}

			// Extract function information
			AseFunctionInfo func = actionWrapper.Action.DataTag as AseFunctionInfo;
			// Details are only available when the action's DataTag holds function info; otherwise
			// the box is cleared.
			if (func == null) {
				richTextBoxActionInfo.Text = string.Empty;
				return;
			}

			// Set up the string
			int clientWidth = (richTextBoxActionInfo.ClientRectangle.Width - SystemInformation.VerticalScrollBarWidth) * 72 / (int)_dpiX * 20;
			StringBuilder strRTF = new StringBuilder(@"{\rtf1", 2048);
			strRTF.AppendLine();
			// The font table defines f0 as Arial, and the color table's fourth entry, used as cf4,
			// is black.
			strRTF.AppendLine(@"{{\fonttbl{{\f0\fswiss\fcharset0 Arial;}}}}");
			strRTF.AppendLine(@"{{\colortbl;\red255\green0\blue0;\red0\green255\blue0;\red0\green0\blue255;\red0\green0\blue0;\red255\green255\blue255;}}");

			// The name column's pixel width; only the "returns" label is measured into it.
			int maxWidth = 0;

			// Create the fonts to be used.
			using (
				Font descFont = new Font("Arial", 8f, FontStyle.Bold),
				paramNameFont = new Font("Arial", 8f, FontStyle.Italic | FontStyle.Bold)
			) {

				// Go through the params and see if any are wider than the ones we have so far.
				int paramWidth = 0;

				// Opens a group in font 0 at fs16, which is 8 points because RTF font sizes are in
				// half-points; the group is closed near the end.
				strRTF.AppendLine(@"{\plain\f0\fs16");
				strRTF.AppendFormat(@"{{\pard\li1\plain\f0\fs16\b {0}\b0\par}}", func.Description);
				strRTF.AppendLine();
				// An empty paragraph leaves a blank line between the description and the table.
				strRTF.AppendLine(@"{{\pard\li1\plain\f0\fs16 \par}}");

				// Go through the parameters.
				if (func.ReturnParam != null && func.ReturnParam.Type != null) {
					// Measured with the bold italic font, because the returns row renders its
					// label in bold italic.
					paramWidth = TextRenderer.MeasureText("returns", paramNameFont).Width;
					maxWidth = (paramWidth > maxWidth) ? paramWidth : maxWidth;
				}

				// Convert max width to 1440 DPI
				int nameWidth = maxWidth * 72 / (int)_dpiX * 20;
				// Capped at half the usable width, so with a clientWidth of 4680 the name column
				// is never wider than 2340 twips.
				if (nameWidth > clientWidth * 0.5) {
					nameWidth = (int)(clientWidth * 0.5);
				}

				foreach (AseParamInfo param in func.Params) {
					// Skip these types of parameter
					if (param.Attribute != null && param.Attribute.ParamType == ActionParamType.AP_HEAP) {
						continue;
					}

					// Context parameters are matched by type name and left out of the table.
					if (param.Type != null && (param.Type.Name == "AtomContext" || param.Type.Name == "AseContext")) {
						continue;
					}

					// Each row starts 250 twips in, its first cell ends at nameWidth + 250 and its
					// second at clientWidth - 250; for example, 740 and 4680 give 990 and 4430.
					strRTF.AppendFormat(@"\trowd\trautofit1\trql\trleft250 \cellx{0} \cellx{1}", nameWidth + 250, clientWidth - 250);
					strRTF.AppendLine();
					string paramName = param.Name;
					strRTF.AppendFormat(@"\intbl\cf4\b {0}\b0\cell", paramName);
					strRTF.AppendLine();
					strRTF.AppendFormat(@"\intbl\cf4 {0}\cell", param.Description);
					strRTF.AppendLine();
					strRTF.AppendLine(@"\row");
				}

				// RETURNS row
				if (func.ReturnParam != null) {
					// When ReturnParam has no Type, maxWidth stayed 0, so this row's first cell
					// boundary is at 250, the same as the row's left edge.
					strRTF.AppendFormat(@"\trowd\trautofit1\trql\trleft250 \cellx{0} \cellx{1}", nameWidth + 250, clientWidth - 250);
					strRTF.AppendLine();
					strRTF.AppendFormat(@"\intbl\cf4\i\b {0}\i0\b0\cell", "returns");
					strRTF.AppendLine();
					strRTF.AppendFormat(@"\intbl\cf4\i {0}\i0\cell", func.ReturnParam.Description);
					strRTF.AppendLine();
					strRTF.AppendLine(@"\row");
				}

				// Close RTF
				strRTF.AppendLine("}");
				strRTF.Append('}');
				strRTF.AppendLine();
				// Assigning Rtf replaces the whole content of the read-only info box.
				richTextBoxActionInfo.Rtf = strRTF.ToString();
			}
		}
		// =================================================================================
		private void richTextBoxActionInfo_Enter(object sender, System.EventArgs e) {
			// Entering the info box sends focus to the function list, so the read-only box never
			// keeps the focus.
			_functionList.Focus();
		}
	}
	// =================================================================================
	// This class overrides the textbox function to allow people to use <TAB> in the code
	public class CodeTextBox : TextBox {
		protected override bool ProcessDialogKey(Keys keyData) {
			// Keys.LButton | Keys.Back equals Keys.Tab, so the second test is Shift+Tab. Returning
			// false stops both from moving focus between controls and lets them reach KeyDown.
			if (keyData == Keys.Tab || keyData == (Keys.LButton | Keys.Back | Keys.Shift))
				return false;

			return base.ProcessDialogKey(keyData);
		}
	}
	// --------------------- fix scrolling issue with background color in richtextbox------------
	public class FullRichtextBox : RichTextBox
	{
		[System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		private static extern IntPtr LoadLibrary(string lpFileName);

		protected override CreateParams CreateParams
		{
			get
			{
				var cp = base.CreateParams;
				// The class name is switched only when the library loads; otherwise the base
				// RichTextBox class name is kept.
				if (LoadLibrary("msftedit.dll") != IntPtr.Zero)
				{
					cp.ClassName = "RICHEDIT50W";
				}
				return cp;
			}
		}
	}

	// =================================================================================
	// This class pops up an expression editor in a drop-down. As the system's expression picker
	// it waits at the pointer until a button closes it or the user clicks away (Cancel).
	public class ScriptExpressionEditorPopup : ScriptExpressionEditor, PelteMex.Atom.IExpressionPicker {
		/// <summary>
		/// Re-declares the delegate and event, hiding the base ones; the base event is reached
		/// through base.ButtonClicked in Init.
		/// </summary>
		public delegate void ButtonEventHandler(Button button);
		public delegate void ClosedEventHandler(object sender, ToolStripDropDownClosedEventArgs e);

		/// <summary>
		/// Raised only after the drop-down has been closed for the clicked button.
		/// </summary>
		public event ButtonEventHandler ButtonClicked;
		public event ClosedEventHandler Closed;

		protected ToolStripDropDown _popup;
		protected ToolStripControlHost _controlHost;
		/// <summary>
		/// Set by base_ButtonClicked and returned by ShowDlg once the drop-down hides.
		/// </summary>
		private PelteMex.Interfaces.DialogReturn _dialogReturn;

		// =================================================================================
		public bool AutoClose {
			// When true, clicking outside closes the drop-down without a button, so ShowDlg
			// returns Cancel.
			get {
				return _popup.AutoClose;
			}
			set {
				_popup.AutoClose = value;
			}
		}

		// =================================================================================
		public ScriptExpressionEditorPopup() {
			// Runs after the base constructor, so the operator list and any categories are already
			// filled.
			Init();
		}

		// =================================================================================
		public ScriptExpressionEditorPopup(AseActionManager actionMngr): base(actionMngr) {
			Init();
		}

		// =================================================================================
		public void Show(Control control, int x, int y) {
			// Update UI for the function list
			Show();

			// The base Show first sizes and shows the editor, so the host gets the right size
			// before the drop-down appears.
			_popup.Show(control, x, y);
		}

		// =================================================================================
		public void Show(int x, int y) {
			// Update UI for the function list
			Show();

			_popup.Show(x, y);
		}

		// =================================================================================
		public void Close() {
			_popup.Close();
		}

		// =================================================================================
		private void Init() {
			// Routes the base editor's keys and buttons through base_ButtonClicked, which closes
			// the drop-down first.
			base.ButtonClicked += new ScriptExpressionEditor.ButtonEventHandler(base_ButtonClicked);
			_popup = new ToolStripDropDown();
			_popup.Closed += new ToolStripDropDownClosedEventHandler(_popup_Closed);
			_popup.AutoClose = true;
			_popup.Margin = new Padding(0);

			// Setup the control host
			_controlHost = new ToolStripControlHost(this);
			_controlHost.Margin = new Padding(0);
			// Starts hidden; the Show overloads make it visible just before they open the
			// drop-down.
			Visible = false;
			_controlHost.AutoSize = false;

			_popup.Items.Add(_controlHost);
		}
		// =================================================================================
		private void UnhookEvent() {
			_popup.Closed -= _popup_Closed;
		}

		/// <summary>
		/// Cancel maps to a Cancel result; Ok, Next and Prev all map to Ok. The drop-down is closed
		/// before the event is re-raised, so handlers see it already closed.
		/// </summary>
		private void base_ButtonClicked(ScriptExpressionEditor.Button button) {
			// Next and Prev keep the edit, as they do in the script editor.
			_dialogReturn = button == Button.Cancel ? PelteMex.Interfaces.DialogReturn.Cancel : PelteMex.Interfaces.DialogReturn.Ok;
			// Hide the popup
			Close();

			// Send the event
			if (ButtonClicked != null)
				ButtonClicked(button);
		}

		private void _popup_Closed(object sender, ToolStripDropDownClosedEventArgs e) {
			if (Closed != null)
				Closed(sender, e);
		}

		// =================================================================================
		public void InitializeDialog(string seed) {
			// Seeds the expression and places the caret at its end, ready for appending.
			Text = seed;
			SelectionStart = Text.Length;
		}

		public string Script {
			get { return Text; }
		}

		/// <summary>
		/// Reset to Cancel first, so a drop-down closed by clicking away reports Cancel. It opens
		/// at the pointer and then spins, pumping messages and sleeping 1 ms, until the drop-down
		/// is no longer visible; other UI input is processed during the wait as well.
		/// </summary>
		public PelteMex.Interfaces.DialogReturn ShowDlg() {
			_dialogReturn = PelteMex.Interfaces.DialogReturn.Cancel;
			Show(Cursor.Position.X, Cursor.Position.Y);
			Focus();
			while (_popup.Visible) {
				Application.DoEvents();
				System.Threading.Thread.Sleep(1);
			}
			return _dialogReturn;
		}

		public PelteMex.Interfaces.ProductType AppliesToProductType {
			get { return PelteMex.Interfaces.ProductType.Atlas; }
		}

		protected override void Dispose(bool disposing) {
			base.ButtonClicked -= base_ButtonClicked;

			if (_popup != null) {
				// The handler is removed before Close so that the Close below does not raise
				// Closed to subscribers.
				_popup.Closed -= _popup_Closed;
				_popup.Close();
				_popup.Dispose();
				_popup = null;
			}
			base.Dispose(disposing);
		}
	}

	// =================================================================================
	public class AseActionWrapper {
		private AseAction _action;

		// =================================================================================
		public AseActionWrapper(AseAction action) {
			_action = action;
		}
		// =================================================================================
		public AseAction Action {
			get {return _action;}
		}

		// =================================================================================
		public override string ToString() {
			// Supplies the text that the function list box shows and sorts by.
			return _action.Prototype;
		}
	}
	// -------------------------------------------------------------------------------------
}
