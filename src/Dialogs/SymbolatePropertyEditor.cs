/*
 * A property-pane editor control for symbolate settings, with rows for symbol location, symbol
 * height, which words to symbolate, a word-list button and an all-same-width check box. The
 * constructor must run first: it creates the child controls, fills both combos from their enums
 * and measures the label texts. Attach copies a SymbolateProperties value into the working fields
 * and controls, with _inSetValue raised so that no change event fires while loading. After that,
 * each control handler updates one field, and OnPropertyValueChanged builds a fresh
 * SymbolateProperties from all the fields and raises PropertyValueChanged. SetControlSize lays the
 * rows out either stacked or side by side, depending on the width offered.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Core;
using PelteMex.Interfaces;
using PelteMex.WinControls;
using PelteMex.LWData;
using System.Collections.Generic;

namespace PelteMex.Dialogs {
	/// <summary>
	/// Property pane editor for symbolate settings
	/// </summary>
	public class SymbolatePropertyEditor : UserControl, IPropertyPaneEditor {
		/// <summary>
		/// Property id under which the symbolate value is read from the collection in Attach and
		/// reported in the change event.
		/// </summary>
		public const int StylePropId = 0;
		private const int ComboWidth = 100;
		private const int ComboHeight = 20;
		private const int CheckBoxWidth = 100;
		private const int CheckBoxHeight = 20;
		private const int ButtonWidth = 100;
		private const int ButtonHeight = 20;
		private const int LabelWidth = 90;
		private const int LabelHeight = 20;
		private Label _heightLabel;
		private PropertyNumericUpDown _heightButton;
		private Label _locationLabel;
		private DvComboBox _locationList;
		private Label _whatLabel;
		private DvComboBox _whatList;
		private Button _wordListButton;
		private CheckBox _sameWidthBox;
		/// <summary>
		/// Widest of the three label texts as measured in the constructor. The side-by-side layout
		/// uses it as the label column width, capped at half the available width.
		/// </summary>
		private int _maxLabelWidth;
		/// <summary>
		/// Last value loaded by Attach or built by OnPropertyValueChanged. Each change replaces it
		/// with a new object rather than editing it in place.
		/// </summary>
		private SymbolateProperties _curValue;
		private int _height;
		private SymbolateLocation _location;
		private bool _sameWidth;
		private SymbolateWordType _what;
		private List<string> _wordList;
		/// <summary>
		/// Raised by Attach while it pushes values into the controls. The combo, check box and
		/// change-raising handlers return early while it is set, so loading never reports a change.
		/// </summary>
		private bool _inSetValue;
		private ToolTip _tip;
		/// <summary>
		/// Set only for the duration of the height ValueChanged handler, so the TextChanged handler
		/// can tell when it is running inside that handler.
		/// </summary>
		private bool _inValueChange;

		/// <summary>
		/// The event that is fired when this control's value changes
		/// </summary>
		public event PropertyEditorValueChangedEvent PropertyValueChanged;

		#region IPropertyPaneEditor Interface
		/// <summary>
		/// Attach this editor to a property control
		/// </summary>
		/// <param name="propertyCollection">The property collection that holds the control</param>
		/// <param name="displayName">The name to display next to the control</param>
		/// <returns>The control to display in the property pane (probably this)</returns>
		public Control Attach(PropertyCollection propertyCollection, string displayName) {
			// A null current value falls back to a default-constructed SymbolateProperties, so
			// every later field read has an object to read from.
			object val = propertyCollection.CurrentValue(StylePropId);
			if(val != null) {
				_curValue = (SymbolateProperties) val;
			} else {
				_curValue = new SymbolateProperties();
			}
			_inSetValue = true;
			_height = _curValue.height;
			_location = _curValue.location;
			_what = _curValue.symbolateWhat;
			_wordList = _curValue.wordList;
			_sameWidth = _curValue.symsAllSameWidth;
			_heightButton.Value = _height;
			_sameWidthBox.Checked = _sameWidth;

			// Selects the combo item whose enum value equals the stored one. If no item matches,
			// the previous selection is left as it was.
			foreach(DvComboBoxItem item in _locationList.Items) {
				if((SymbolateLocation) item.Value == _location) {
					_locationList.SelectedItem = item;
				}
			}
			foreach(DvComboBoxItem item in _whatList.Items) {
				if((SymbolateWordType) item.Value == _what) {
					_whatList.SelectedItem = item;
				}
			}
			// Runs after _what is loaded, so the button's enabled state matches the loaded word
			// type.
			ResetWordListButton();
			_inSetValue = false;
			return this;
		}
		/// <summary>
		/// Changes have been made externally; please redisplay the value
		/// </summary>
		/// <param name="propertyCollection"></param>
		public void RefreshValue(PropertyCollection propertyCollection) {
		}
		/// <summary>
		/// Set the size of this control
		/// </summary>
		/// <param name="availableWidth">Width in which to display control</param>
		/// <returns>The size control would prefer</returns>
		public Size SetControlSize(int availableWidth) {
			return LayoutControls(availableWidth);
			}
		#endregion

		private void ResetWordListButton() {
			// The word list only matters when symbolating words on the list or words not on it, so
			// the button is enabled for just those two choices.
			_wordListButton.Enabled = (_what == SymbolateWordType.WordsOnList || _what == SymbolateWordType.WordsNotOnList);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public SymbolatePropertyEditor() {
			InitializeComponent();
			this.Padding = new Padding(3);

			// set up controls
			_heightButton = new PropertyNumericUpDown();
			// Value is set before Minimum and Maximum here. The real height is loaded later, in
			// Attach.
			_heightButton.Value = 0;
			_heightButton.Minimum = SymbolateProperties.MinSymbolHeight;
			_heightButton.Maximum = SymbolateProperties.MaxSymbolHeight;

			_locationList = new DvComboBox();
			_locationList.DropDownHeight = 200;
			_locationList.DropDownStyle = ComboBoxStyle.DropDownList;
			_whatList = new DvComboBox();
			_whatList.DropDownHeight = 200;
			_whatList.DropDownStyle = ComboBoxStyle.DropDownList;
			_wordListButton = new Button();
			_wordListButton.Text = "Word List";
			_sameWidthBox = new CheckBox();
			_sameWidthBox.Text = "All Same Width";

			_heightLabel = new Label();
			_heightLabel.AutoEllipsis = true;
			_heightLabel.Text = "Symbol Height";
			_heightLabel.TextAlign = ContentAlignment.MiddleRight;
			_locationLabel = new Label();
			_locationLabel.AutoEllipsis = true;
			_locationLabel.Text = "Symbol Location";
			_locationLabel.TextAlign = ContentAlignment.MiddleRight;
			_whatLabel = new Label();
			_whatLabel.AutoEllipsis = true;
			_whatLabel.Text = "Symbolate";
			_whatLabel.TextAlign = ContentAlignment.MiddleRight;

			Controls.AddRange(new Control[] { _locationLabel, _locationList, _heightLabel, _heightButton, _whatLabel, _whatList, _wordListButton, _sameWidthBox });

			// first do wide layout
			this.Size = new Size(190, 100 + (this.Padding.All * 4));

			int curY = 0;

			// Each label sits one padding below its control's top, and each row advances by
			// LabelHeight + padding (20 + 3 = 23). The button and check box go in the control
			// column, with no label.
			_locationLabel.Bounds = new Rectangle(0, curY + this.Padding.All, LabelWidth, LabelHeight);
			_locationList.Bounds = new Rectangle(LabelWidth, curY, ComboWidth, ComboHeight);
			curY += LabelHeight + this.Padding.All;
			_heightLabel.Bounds = new Rectangle(0, curY + this.Padding.All, LabelWidth, LabelHeight);
			_heightButton.Bounds = new Rectangle(LabelWidth, curY, ComboWidth, ComboHeight);
			curY += LabelHeight + this.Padding.All;
			_whatLabel.Bounds = new Rectangle(0, curY + this.Padding.All, LabelWidth, LabelHeight);
			_whatList.Bounds = new Rectangle(LabelWidth, curY, ComboWidth, ComboHeight);
			curY += LabelHeight + this.Padding.All;
			_wordListButton.Bounds = new Rectangle(LabelWidth, curY, ButtonWidth, ButtonHeight);
			curY += LabelHeight + this.Padding.All;
			_sameWidthBox.Bounds = new Rectangle(LabelWidth, curY, ButtonWidth, ButtonHeight);

			_tip = new ToolTip();
			_tip.InitialDelay = 0;
			_tip.ReshowDelay = 0;
			_tip.ShowAlways = true;

			_tip.SetToolTip(_heightLabel, "Height of symbols in symbolated text");
			_tip.SetToolTip(_heightButton, "Height of symbols in symbolated text");
			_tip.SetToolTip(_locationLabel, "Location of symbols in symbolated text");
			_tip.SetToolTip(_locationList, "Location of symbols in symbolated text");
			_tip.SetToolTip(_whatLabel, "Which words should be symbolated?");
			_tip.SetToolTip(_whatList, "Which words should be symbolated?");
			_tip.SetToolTip(_wordListButton, "List of words to symbolate or avoid symbolating");
			_tip.SetToolTip(_sameWidthBox, "Should all symbolated text items be the same width?");

			// Handlers are attached before the combos are filled, so adding items cannot run them
			// before the controls and fields are ready.
			_heightButton.ValueChanged += _heightButton_ValueChanged;
			_locationList.SelectedIndexChanged += _location_SelectedIndexChanged;
			_whatList.SelectedIndexChanged += _what_SelectedIndexChanged;
			_wordListButton.Click += _wordList_Click;
			_sameWidthBox.CheckedChanged += _sameWidthBox_CheckedChanged;

			AddEnumToCombo(typeof(SymbolateLocation), _locationList);
			AddEnumToCombo(typeof(SymbolateWordType), _whatList);
			// Measured with each label's own font, so the wide layout can size the label column to
			// the longest text.
			int heightWidth = TextRenderer.MeasureText(_heightLabel.Text, _heightLabel.Font).Width;
			int locWidth = TextRenderer.MeasureText(_locationLabel.Text, _locationLabel.Font).Width;
			int whatWidth = TextRenderer.MeasureText(_whatLabel.Text, _whatLabel.Font).Width;
			_maxLabelWidth = Math.Max(Math.Max(heightWidth, locWidth), whatWidth);
		}

		private Size LayoutControls(int availableWidth) {
			// Widths above GenericPropertyEditor.MaximumWidth are clamped first, so both branches
			// lay out within that limit.
			if(availableWidth > GenericPropertyEditor.MaximumWidth) {
				availableWidth = GenericPropertyEditor.MaximumWidth;
			}
			Size size = this.Size;
			// Narrow branch: each label gets its own left-aligned line, with its control directly
			// below it at full width (at least MinimumComboWidth). The returned height is the sum
			// of all eight control heights plus five paddings.
			if(availableWidth <= GenericPropertyEditor.MinimumWrapWidth) {
				_locationLabel.TextAlign = ContentAlignment.MiddleLeft;
				_locationLabel.Width = availableWidth;
				_locationList.Location = new Point(_locationLabel.Left, _locationLabel.Top + _locationLabel.Height);
				_locationList.Width = availableWidth < GenericPropertyEditor.MinimumComboWidth ? GenericPropertyEditor.MinimumComboWidth : availableWidth;
				_heightLabel.TextAlign = ContentAlignment.MiddleLeft;
				_heightLabel.Width = availableWidth;
				_heightLabel.Top = _locationList.Bottom + this.Padding.All;
				_heightButton.Location = new Point(_heightLabel.Left, _heightLabel.Top + _heightLabel.Height);
				_heightButton.Width = availableWidth < GenericPropertyEditor.MinimumComboWidth ? GenericPropertyEditor.MinimumComboWidth : availableWidth;
				_whatLabel.TextAlign = ContentAlignment.MiddleLeft;
				_whatLabel.Width = availableWidth;
				_whatLabel.Top = _heightButton.Bottom + this.Padding.All;
				_whatList.Location = new Point(_whatLabel.Left, _whatLabel.Top + _whatLabel.Height);
				_whatList.Width = availableWidth < GenericPropertyEditor.MinimumComboWidth ? GenericPropertyEditor.MinimumComboWidth : availableWidth;
				_wordListButton.Location = new Point(_whatList.Left, _whatList.Top + _whatList.Height + this.Padding.All);
				_wordListButton.Width = availableWidth < GenericPropertyEditor.MinimumComboWidth ? GenericPropertyEditor.MinimumComboWidth : availableWidth;
				_sameWidthBox.Location = new Point(_whatList.Left, _wordListButton.Top + _wordListButton.Height + this.Padding.All);
				_sameWidthBox.Width = availableWidth < GenericPropertyEditor.MinimumComboWidth ? GenericPropertyEditor.MinimumComboWidth : availableWidth;
				size = new Size(availableWidth, _locationLabel.Height + _locationList.Height + _heightLabel.Height + _heightButton.Height + _whatLabel.Height + _whatList.Height + _wordListButton.Height + _sameWidthBox.Height + (5 * this.Padding.All));
			} else {
				// Wide branch: labels are right-aligned in a column beside the controls. For
				// example, with a 200-pixel width and a measured label width of 110, the label
				// column is capped at 100 and the controls get 200 - (100 + 10) = 90, raised to
				// MinimumComboWidth if that is larger.
				int labelWidth = _maxLabelWidth;
				if(labelWidth > (availableWidth / 2)) {
					labelWidth = availableWidth / 2;
				}
				int ctlWidth = availableWidth - (labelWidth + 10);
				if(ctlWidth < GenericPropertyEditor.MinimumComboWidth) {
					ctlWidth = GenericPropertyEditor.MinimumComboWidth;
				}
				_locationLabel.TextAlign = ContentAlignment.MiddleRight;
				_locationLabel.Width = labelWidth;
				_locationList.Location = new Point(_locationLabel.Right + this.Padding.All, _locationLabel.Top);
				_locationList.Width = ctlWidth;
				_heightLabel.TextAlign = ContentAlignment.MiddleRight;
				_heightLabel.Width = labelWidth;
				_heightLabel.Location = new Point(_locationLabel.Left, _locationList.Bottom + this.Padding.All);
				_heightButton.Location = new Point(_heightLabel.Right + this.Padding.All, _heightLabel.Top);
				_heightButton.Width = ctlWidth;
				_whatLabel.TextAlign = ContentAlignment.MiddleRight;
				_whatLabel.Width = labelWidth;
				_whatLabel.Location = new Point(_heightLabel.Left, _heightLabel.Bottom + this.Padding.All);
				_whatList.Location = new Point(_whatLabel.Right + this.Padding.All, _whatLabel.Top);
				_whatList.Width = ctlWidth;
				_wordListButton.Location = new Point(_whatList.Left, _whatList.Bottom + this.Padding.All);
				_wordListButton.Width = ctlWidth;
				_sameWidthBox.Location = new Point(_wordListButton.Left, _wordListButton.Bottom + this.Padding.All);
				_sameWidthBox.Width = ctlWidth;
				// Height counts five rows: the three label rows plus the button and the check box,
				// plus five paddings. With the constructor's 20-pixel heights and padding of 3,
				// that is 5*20 + 5*3 = 115.
				size = new Size(availableWidth, _locationLabel.Height + _heightLabel.Height + _whatLabel.Height + _wordListButton.Height + _sameWidthBox.Height + (5 * this.Padding.All));
				}
			// The drop-down widths are checked after the combo widths change, because the layout
			// has just resized both combos.
			GenericPropertyEditor.CheckComboDropWidth(_whatList);
			GenericPropertyEditor.CheckComboDropWidth(_locationList);
			// The control's own size is updated as well as returned, so the next layout call
			// starts from the new size.
			this.Size = size;
			return size;
			}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}

		private void AddEnumToCombo(Type enumType, DvComboBox combo) {
			// Enum.GetValues and Enum.GetNames return values in the same order, so the same index
			// pairs each value with its name. The combo shows the de-camel-cased name and stores
			// the enum value.
			Array enumValues = Enum.GetValues(enumType);
			string[] enumNames = Enum.GetNames(enumType);
			for(int nameIndex = 0; nameIndex < enumNames.Length; nameIndex++) {
				combo.AddItem(TextConverter.DeCamelCase(enumNames[nameIndex]), enumValues.GetValue(nameIndex));
			}
		}

		private void _heightButton_ValueChanged(object sender, EventArgs e) {
			_inValueChange = true;
			// A change is accepted only when the value lies within the control's own Minimum and
			// Maximum. OnPropertyValueChanged still returns early if this runs while Attach is
			// loading.
			if(_heightButton.Value >= _heightButton.Minimum && _heightButton.Value <= _heightButton.Maximum) {
				_height = (int) _heightButton.Value;
				OnPropertyValueChanged();
			}
			_inValueChange = false;
		}

		/// <summary>
		/// Reads the numeric value whenever the text changes outside the ValueChanged handler, and
		/// reports the change.
		/// </summary>
		private void _heightButton_TextChanged(object sender, EventArgs e) {
			if(!_inValueChange) {
				_height = (int) _heightButton.Value;
				OnPropertyValueChanged();
			}
		}

		private void _location_SelectedIndexChanged(object sender, EventArgs e) {
			if(_inSetValue) {
				return;
			}
			// Casts the selected item's stored value back to the enum that AddEnumToCombo put in
			// this combo.
			_location = (SymbolateLocation) ((DvComboBoxItem) _locationList.SelectedItem).Value;
			OnPropertyValueChanged();
		}

		private void _what_SelectedIndexChanged(object sender, EventArgs e) {
			if(_inSetValue) {
				return;
			}
			_what = (SymbolateWordType) ((DvComboBoxItem) _whatList.SelectedItem).Value;
			// Runs before the change is reported, so the button's enabled state is already updated
			// when listeners react.
			ResetWordListButton();
			OnPropertyValueChanged();
		}

		private void _wordList_Click(object sender, EventArgs e) {
			// The dialog is given the current word list. On OK, a null or empty result is stored
			// as null rather than as an empty list.
			EditWordsForm form = new EditWordsForm(_wordList);
			if(form.ShowDialog() == DialogResult.OK) {
				if(form.WordList != null && form.WordList.Count > 0) {
					_wordList = form.WordList;
				} else {
					_wordList = null;
				}
			}
			// The change event is raised after the dialog closes whatever its result. When the
			// dialog was not confirmed, it carries the unchanged fields.
			OnPropertyValueChanged();
		}

		private void _sameWidthBox_CheckedChanged(object sender, EventArgs e) {
			if(_inSetValue) {
				return;
			}
			_sameWidth = _sameWidthBox.Checked;
			OnPropertyValueChanged();
		}
		/// <summary>
		/// Call event handlers to indicate the value has changed
		/// </summary>
		private void OnPropertyValueChanged() {
			if(_inSetValue) {
				return;
			}
			// Builds a new object from all five working fields, so the value sent to listeners
			// reflects every control, not just the one that changed. The change is flagged
			// RefreshNotNeeded.
			_curValue = new SymbolateProperties();
			_curValue.height = _height;
			_curValue.location = _location;
			_curValue.symbolateWhat = _what;
			_curValue.symsAllSameWidth = _sameWidth;
			_curValue.wordList = _wordList;
			if(PropertyValueChanged != null) {
				PropertyValueChanged(this, SymbolatePropertyEditor.StylePropId, _curValue, PropertyEditorChangeFlag.RefreshNotNeeded);
			}
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.SuspendLayout();
			//
			// SymbolatePropertyEditor
			//
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
			UpdateStyles();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
