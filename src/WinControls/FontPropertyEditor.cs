/*
 * Provides a property-pane control that edits one Font value as three parts: face, size and style.
 * Attach reads the current Font, splits it into those parts and loads them into the child controls
 * while change reports are suppressed. Each user edit updates one part, and OnPropertyValueChanged
 * combines all three into a new Font and raises PropertyValueChanged. SetControlSize arranges the
 * children in one of five layouts chosen from the available width. The constructor creates and
 * fills the child controls, so it must run before Attach or any layout.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Core;

namespace PelteMex.WinControls
{
	/// <summary>
	/// Font editor with face, size, bold, italic and underline controls. It reports a rebuilt Font
	/// under property id 0.
	/// </summary>
	public class FontPropertyEditor : UserControl, IPropertyPaneEditor, IDisposable
	{
		/// <summary>
		/// Used both to read the value in Attach and to tag every reported change, so the pane sees
		/// a single property.
		/// </summary>
		public const int StylePropId = 0;

		/// <summary>
		/// Fixed face-list width in the narrow layouts. In the wide layout the face list instead
		/// takes the leftover width.
		/// </summary>
		private const int FaceComboWidth = 100;
		private const int SizeComboWidth = 40;

		private const int ComboHeight = 20;
		/// <summary>
		/// Buttons and toggle boxes are square. The wide layout also uses this value as the y
		/// offset of its second row.
		/// </summary>
		private const int ButtonSize = 25;
		private const int ControlMargin = 3;

		private ComboBox _faceList;
		private ComboBox _sizeList;
		private CheckBox _bold;
		private CheckBox _italic;
		private CheckBox _underline;
		private Button _plus;
		private Button _minus;

		/// <summary>
		/// Holds the Font loaded by Attach or last built by OnPropertyValueChanged.
		/// </summary>
		private Font _curValue;
		/// <summary>
		/// The three parts are kept separately so each handler can change one part and the rebuild
		/// still has the other two.
		/// </summary>
		private string _face;
		private float _size;
		private FontStyle _style;
		/// <summary>
		/// Suppresses change reports while Attach loads the current font into the child controls.
		/// </summary>
		private bool _inSetValue;

		private ToolTip _tip;

		public event PropertyEditorValueChangedEvent PropertyValueChanged;

		public Control Attach(PropertyCollection propertyCollection, string displayName)
		{
			// Casting a non-null value that is not a Font throws here.
			object val = propertyCollection.CurrentValue(StylePropId);
			if (val != null)
			{
				_curValue = (Font)val;
			}
			else
			{
				// A null value falls back to Arial 12 so every control has something to show.
				_curValue = new Font("Arial", 12);
			}

			// The size and face handlers return early while this is set, and
			// OnPropertyValueChanged raises nothing. The checkbox handlers still adjust _style,
			// but they only re-apply bits that were just copied from the font.
			_inSetValue = true;

			// The face list holds friendly family names, so the font name is converted before it
			// is selected.
			_face = SystemFontManager.GetFriendlyName(_curValue.Name);
			_size = _curValue.Size;
			_style = _curValue.Style;
			_faceList.SelectedItem = _face;
			// The size list holds floats, so the stored size only selects an item when it equals
			// one of those floats exactly.
			_sizeList.SelectedItem = _size;
			// FontStyle is a flags enum, so each box reads its own bit. For example, Bold|Italic
			// checks bold and italic and leaves underline clear.
			_bold.Checked = (_style & FontStyle.Bold) > 0;
			_italic.Checked = (_style & FontStyle.Italic) > 0;
			_underline.Checked = (_style & FontStyle.Underline) > 0;

			_inSetValue = false;
			// The editor itself is the control the pane hosts.
			return this;
		}

		public void RefreshValue(PropertyCollection propertyCollection)
		{
		}

		public Size SetControlSize(int availableWidth)
		{
			// An unchanged width returns the current size without repeating the layout.
			if (availableWidth == Size.Width)
			{
				return Size;
			}

			LayoutContents(availableWidth);

			// The returned size can be wider than availableWidth: the narrow layouts always report
			// a width of 100.
			return Size;
		}

		public FontPropertyEditor()
		{
			InitializeComponent();

			_faceList = new ComboBox();
			_faceList.DropDownHeight = 200;
			// DropDownList blocks typed text, so a user change can only select one of the listed
			// faces or sizes.
			_faceList.DropDownStyle = ComboBoxStyle.DropDownList;
			_sizeList = new ComboBox();
			_sizeList.DropDownHeight = 200;
			_sizeList.DropDownStyle = ComboBoxStyle.DropDownList;
			_plus = new Button();
			_plus.BackgroundImage = PropertyPane.Resource.FontIncrease;
			_plus.BackgroundImageLayout = ImageLayout.Center;
			_minus = new Button();
			_minus.BackgroundImage = PropertyPane.Resource.FontDecrease;
			_minus.BackgroundImageLayout = ImageLayout.Center;
			_bold = new CheckBox();
			_bold.Appearance = Appearance.Button;
			_bold.BackgroundImage = PropertyPane.Resource.boldhs;
			_bold.BackgroundImageLayout = ImageLayout.Center;
			_italic = new CheckBox();
			_italic.Appearance = Appearance.Button;
			_italic.BackgroundImage = PropertyPane.Resource.ItalicHS;
			_italic.BackgroundImageLayout = ImageLayout.Center;
			_underline = new CheckBox();
			_underline.Appearance = Appearance.Button;
			_underline.BackgroundImage = PropertyPane.Resource.Underline;
			_underline.BackgroundImageLayout = ImageLayout.Center;

			Controls.Add(_faceList);
			Controls.Add(_sizeList);
			Controls.Add(_plus);
			Controls.Add(_minus);
			Controls.Add(_bold);
			Controls.Add(_italic);
			Controls.Add(_underline);

			// Full single-row width: 100 face + 3 margin + 40 size + 2*25 buttons = 193. The
			// height of 51 fits the combo row plus one row of 25-pixel buttons.
			PreferredSize = new Size(193, 51);

			_tip = new ToolTip();
			_tip.InitialDelay = 0;
			_tip.ReshowDelay = 0;
			// ShowAlways lets the tips appear even when the owning form is not active.
			_tip.ShowAlways = true;
			_tip.SetToolTip(_faceList, "Font Face");
			_tip.SetToolTip(_sizeList, "Font Size");
			_tip.SetToolTip(_plus, "Increase Font Size");
			_tip.SetToolTip(_minus, "Decrease Font Size");
			_tip.SetToolTip(_bold, "Bold");
			_tip.SetToolTip(_italic, "Italic");
			_tip.SetToolTip(_underline, "Underline");

			// Handlers are attached before the lists are filled. Adding items does not change the
			// selection, so no change is reported while filling.
			_faceList.SelectedIndexChanged += _face_SelectedIndexChanged;
			_sizeList.SelectedIndexChanged += _size_SelectedIndexChanged;
			_plus.Click += _plus_Click;
			_minus.Click += _minus_Click;
			_bold.CheckedChanged += BoldButton_CheckedChanged;
			_italic.CheckedChanged += ItalicButton_CheckedChanged;
			_underline.CheckedChanged += UnderlineButton_CheckedChanged;

			// BeginUpdate/EndUpdate keep the list from redrawing once for every added item.
			_faceList.BeginUpdate();
			AddFontFamilyItems(_faceList);
			_faceList.EndUpdate();

			_sizeList.BeginUpdate();
			AddFontSizeItems(_sizeList);
			_sizeList.EndUpdate();
		}

		/// <summary>
		/// Overrides must add strings in the form GetFriendlyName returns. The face handler casts
		/// the selection to string, and Attach selects an item by its friendly name.
		/// </summary>
		protected virtual void AddFontFamilyItems(ComboBox familyCombo)
		{
			foreach (string familyName in SystemFontManager.FamilyNames)
			{
				familyCombo.Items.Add(familyName);
			}
		}

		/// <summary>
		/// Overrides must add boxed floats, because the size handler unboxes SelectedItem as float
		/// and any other boxed type would throw.
		/// </summary>
		protected virtual void AddFontSizeItems(ComboBox sizeCombo)
		{
			// The plus and minus buttons step through this list by index, so its order sets the
			// size steps.
			float[] sizes = new float[] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 60, 72, 84, 96 };
			for (int sizeIndex = 0; sizeIndex < sizes.Length; sizeIndex++)
			{
				sizeCombo.Items.Add(sizes[sizeIndex]);
			}
		}

		/// <summary>
		/// Picks one of five arrangements from the width. Each narrower case stacks more controls
		/// vertically.
		/// </summary>
		private void LayoutContents(int availableWidth)
		{
			if (availableWidth >= PreferredSize.Width)
			{
				// The face list takes whatever width is left, capped at 300. For example 300 - 40
				// - 3 - 50 = 207, and 193 gives exactly 100.
				if (availableWidth > GenericPropertyEditor.MaximumWidth)
				{
					availableWidth = GenericPropertyEditor.MaximumWidth;
				}

				int faceListWidth = availableWidth - SizeComboWidth - ControlMargin - (2 * ButtonSize);
				_faceList.Bounds = new Rectangle(0, 0, faceListWidth, ComboHeight);
				// Controls are chained left to right from each previous Right edge. With width 193
				// the size list starts at 103, plus at 143 and minus at 168. Only the combos have
				// a margin between them.
				_sizeList.Bounds = new Rectangle(_faceList.Bounds.Right + ControlMargin, 0, SizeComboWidth, ComboHeight);
				_plus.Bounds = new Rectangle(_sizeList.Bounds.Right, 0, ButtonSize, ButtonSize);
				_minus.Bounds = new Rectangle(_plus.Bounds.Right, 0, ButtonSize, ButtonSize);
				_bold.Bounds = new Rectangle(0, ButtonSize, ButtonSize, ButtonSize);
				_italic.Bounds = new Rectangle(ButtonSize, ButtonSize, ButtonSize, ButtonSize);
				_underline.Bounds = new Rectangle(2 * ButtonSize, ButtonSize, ButtonSize, ButtonSize);
				Size = new Size(availableWidth, PreferredSize.Height);
			}
			else if (availableWidth <= SizeComboWidth)
			{
				// For widths up to 40 everything is stacked in one column: face, size, then five
				// buttons each 25 high. The reported height is 5*25 + 3*3 + 2*20 = 174.
				_faceList.Bounds = new Rectangle(0, 0, FaceComboWidth, ComboHeight);
				_sizeList.Bounds = new Rectangle(0, _faceList.Bottom + ControlMargin, SizeComboWidth, ComboHeight);
				_plus.Bounds = new Rectangle(0, _sizeList.Bottom + ControlMargin, ButtonSize, ButtonSize);
				_minus.Bounds = new Rectangle(0, _plus.Bottom, ButtonSize, ButtonSize);
				_bold.Bounds = new Rectangle(0, _minus.Bottom, ButtonSize, ButtonSize);
				_italic.Bounds = new Rectangle(0, _bold.Bottom, ButtonSize, ButtonSize);
				_underline.Bounds = new Rectangle(0, _italic.Bottom, ButtonSize, ButtonSize);
				Size = new Size(FaceComboWidth, (5 * ButtonSize) + (3 * ControlMargin) + (2 * ComboHeight));
			}
			else if (availableWidth <= SizeComboWidth + ControlMargin + (2 * ButtonSize))
			{
				// For widths 41 to 93, plus and minus share a row, then bold and italic share the
				// next row, and underline sits alone below them. The height is 3*25 + 4*3 + 2*20 =
				// 127.
				_faceList.Bounds = new Rectangle(0, 0, FaceComboWidth, ComboHeight);
				_sizeList.Bounds = new Rectangle(0, _faceList.Bottom + ControlMargin, SizeComboWidth, ComboHeight);
				_plus.Bounds = new Rectangle(0, _sizeList.Bottom + ControlMargin, ButtonSize, ButtonSize);
				_minus.Bounds = new Rectangle(_plus.Right, _plus.Top, ButtonSize, ButtonSize);
				_bold.Bounds = new Rectangle(0, _minus.Bottom, ButtonSize, ButtonSize);
				_italic.Bounds = new Rectangle(_bold.Right, _bold.Top, ButtonSize, ButtonSize);
				_underline.Bounds = new Rectangle(0, _italic.Bottom, ButtonSize, ButtonSize);
				Size = new Size(FaceComboWidth, (3 * ButtonSize) + (4 * ControlMargin) + (2 * ComboHeight));
			}
			else if (availableWidth <= FaceComboWidth + SizeComboWidth + ControlMargin)
			{
				// For widths 94 to 143, the face list sits alone on the first row. The size list
				// shares the second row with plus and minus, which end at x 93, and the three
				// style boxes form a third row. The height is 25 + 4*3 + 2*20 = 77.
				_faceList.Bounds = new Rectangle(0, 0, FaceComboWidth, ComboHeight);
				_sizeList.Bounds = new Rectangle(0, _faceList.Bottom + ControlMargin, SizeComboWidth, ComboHeight);
				_plus.Bounds = new Rectangle(_sizeList.Right + ControlMargin, _sizeList.Top, ButtonSize, ButtonSize);
				_minus.Bounds = new Rectangle(_plus.Right, _sizeList.Top, ButtonSize, ButtonSize);
				_bold.Bounds = new Rectangle(0, _plus.Bottom + ControlMargin, ButtonSize, ButtonSize);
				_italic.Bounds = new Rectangle(_bold.Right, _bold.Top, ButtonSize, ButtonSize);
				_underline.Bounds = new Rectangle(_italic.Right, _bold.Top, ButtonSize, ButtonSize);
				Size = new Size(FaceComboWidth, ButtonSize + (4 * ControlMargin) + (2 * ComboHeight));
			}
			else if (availableWidth <= PreferredSize.Width)
			{
				// For widths 144 to 192, the face and size lists fill a first row 143 wide. All
				// five buttons share a second row starting at y 23, for a height of 51.
				_faceList.Bounds = new Rectangle(0, 0, FaceComboWidth, ComboHeight);
				_sizeList.Bounds = new Rectangle(_faceList.Right + ControlMargin, _faceList.Top, SizeComboWidth, ComboHeight);
				_plus.Bounds = new Rectangle(0, _faceList.Bottom + ControlMargin, ButtonSize, ButtonSize);
				_minus.Bounds = new Rectangle(_plus.Right, _plus.Top, ButtonSize, ButtonSize);
				_bold.Bounds = new Rectangle(_minus.Right, _plus.Top, ButtonSize, ButtonSize);
				_italic.Bounds = new Rectangle(_bold.Right, _plus.Top, ButtonSize, ButtonSize);
				_underline.Bounds = new Rectangle(_italic.Right, _plus.Top, ButtonSize, ButtonSize);
				Size = new Size(FaceComboWidth + SizeComboWidth + ControlMargin, PreferredSize.Height);
			}

			// Keeps each drop-down at least 110 wide even when the combo itself is narrow.
			GenericPropertyEditor.CheckComboDropWidth(_faceList);
			GenericPropertyEditor.CheckComboDropWidth(_sizeList);
		}

		private Size PreferredSize
		{
			get;
			set;
		}

		private void _face_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (_inSetValue)
			{
				return;
			}

			// Under DropDownList this is one of the added family strings.
			_face = (string)_faceList.SelectedItem;

			OnPropertyValueChanged();
		}

		private void _size_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (_inSetValue)
			{
				return;
			}

			// The cast assumes AddFontSizeItems added floats.
			_size = (float)_sizeList.SelectedItem;

			OnPropertyValueChanged();
		}

		private void _minus_Click(object sender, EventArgs e)
		{
			// With no size selected the index is -1, so a plus click moves it to 0 and selects the
			// smallest size, 8.
			int index = _sizeList.SelectedIndex;
			// At the smallest size, or with no size selected (-1), nothing happens. Changing
			// SelectedIndex raises the size handler, which reports the change.
			if (index <= 0)
			{
				return;
			}
			_sizeList.SelectedIndex = index - 1;
		}

		private void _plus_Click(object sender, EventArgs e)
		{
			int index = _sizeList.SelectedIndex;
			// At the last item (96) the click does nothing. Otherwise the index change raises the
			// size handler, which reports the new size.
			if (index >= _sizeList.Items.Count - 1)
			{
				return;
			}
			_sizeList.SelectedIndex = index + 1;
		}

		private void BoldButton_CheckedChanged(object sender, EventArgs e)
		{
			// Only this box's bit is set or cleared, so the other style bits stay as they were.
			if (_bold.Checked)
			{
				_style |= FontStyle.Bold;
			}
			else
			{
				_style &= ~FontStyle.Bold;
			}

			OnPropertyValueChanged();
		}

		private void ItalicButton_CheckedChanged(object sender, EventArgs e)
		{
			if (_italic.Checked)
			{
				_style |= FontStyle.Italic;
			}
			else
			{
				_style &= ~FontStyle.Italic;
			}

			OnPropertyValueChanged();
		}

		private void UnderlineButton_CheckedChanged(object sender, EventArgs e)
		{
			if (_underline.Checked)
			{
				_style |= FontStyle.Underline;
			}
			else
			{
				_style &= ~FontStyle.Underline;
			}

			OnPropertyValueChanged();
		}

		private void OnPropertyValueChanged()
		{
			if (_inSetValue)
			{
				return;
			}

			// A new Font is built from the three parts on every change, so a face, size or style
			// edit always reports a complete font.
			_curValue = SystemFontManager.GetFont(_face, _size, _style);

			if (PropertyValueChanged != null)
			{
				// Every change is reported with the Normal flag and the same id as the value that
				// was read.
				PropertyValueChanged(this, StylePropId, _curValue, PropertyEditorChangeFlag.Normal);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (_tip != null)
			{
				// Nulling the field makes a repeated Dispose skip the tooltip.
				_tip.Dispose();
				_tip = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Called first in the constructor. It turns on user painting with double buffering before
		/// any child control is created.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
			this.UpdateStyles();
			this.ResumeLayout(false);
		}
	}
}
