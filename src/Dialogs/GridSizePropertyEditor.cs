/*
 * Edits a two-part grid size in a property pane with two numeric boxes, one for columns and one
 * for rows, each limited to 1 through 20. Attach and RefreshValue load both values from the
 * property collection through SetCurValue, which sets _inSetValue so the boxes' ValueChanged
 * handlers stay silent. User edits go through OnPropertyValueChanged, which reports a value only
 * when it differs from the copy kept in _curValue. SetControlSize switches between one row and a
 * vertical stack, depending on the width the pane offers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WC = PelteMex.WinControls;

namespace PelteMex.Dialogs
{
	/// <summary>
	/// Property pane editor for a grid size: one numeric box for the columns and one for the rows.
	/// </summary>
	public class GridSizePropertyEditor: UserControl, WC.IPropertyPaneEditor 
	{
		public GridSizePropertyEditor()
		{
_cols						= new WC.PropertyNumericUpDown();
			_cols.Minimum		= 1;
			_cols.Maximum		= 20;

 			_rows				= new WC.PropertyNumericUpDown();
			 _rows.Minimum		= 1;
			_rows.Maximum		= 20;

			_label				= new Label();

			_curValue			= new decimal[2];

			Controls.Add(_rows);
			Controls.Add(_label);
			Controls.Add(_cols);

			// The initial width of 100 fits the side-by-side layout set below: columns at 0 to 40,
			// the X label at 40 to 60, and rows at 60 to 100.
			Size				= new Size(EditHeight*5, EditHeight);

			_cols.Bounds		= new Rectangle(0, 0, EditWidth, EditHeight);
			_label.Bounds		= new Rectangle(_cols.Bounds.Right, 0, LabelWidth, EditHeight);
			_label.Text			= "X";
			_label.TextAlign	= ContentAlignment.MiddleCenter;
			_rows.Bounds		= new Rectangle(_label.Bounds.Right, 0, EditWidth, EditHeight);

			_tip				= new ToolTip();
			_tip.InitialDelay	= 0;
			_tip.ReshowDelay	= 0;
			_tip.ShowAlways		= true;

			// With zero delays and ShowAlways, each box's hint appears at once on hover, even when
			// the form is not active.
			_tip.SetToolTip(_cols, ColToolTip);
			_tip.SetToolTip(_rows, RowToolTip);

			_cols.ValueChanged	+= new EventHandler(this._cols_ValueChanged);
			_cols.LostFocus		+= new EventHandler(this._cols_LostFocus);
			_rows.ValueChanged	+= new EventHandler(this._rows_ValueChanged);
			_rows.LostFocus		+= new EventHandler(this._rows_LostFocus);
		}

		protected virtual string ColToolTip { get { return "Number of Grid Columns"; } }
		protected virtual string RowToolTip { get { return "Number of Grid Rows"; } }

		const int EditWidth				= 40;
		const int EditHeight			= 20;
		const int LabelWidth			= 20;

		private NumericUpDown	_rows;
		private NumericUpDown	_cols;
		private Label			_label;
		private decimal[]		_curValue;
		private bool			_inSetValue;
		private bool			_incrementalUpdate;
		private ToolTip			_tip;

		public event WC.PropertyEditorValueChangedEvent PropertyValueChanged;

		public const int		ColsPropId	= 0;
		public const int		RowsPropId	= 1;

		public virtual Control Attach(WC.PropertyCollection propertyCollection, string displayName)
		{
			SetCurValue(propertyCollection);
			return this;
		}

		public void RefreshValue(WC.PropertyCollection propertyCollection)
		{
			SetCurValue(propertyCollection);
		}

		/// <summary>
		/// If the available width is large enough, lay the controls out in one row. Otherwise stack them vertically.
		/// </summary>
		/// <param name="availableWidth"></param>
		/// <returns></returns>
		public Size SetControlSize(int availableWidth)
		{
			Size result = this.Size;
			
			// An unchanged width returns early without moving any control.
			if (result.Width == availableWidth)
				return result;

			// Below 100 pixels the three controls stack at y 0, 20 and 40 in a 40 by 60 box;
			// otherwise they sit in one 100 by 20 row.
			if (availableWidth < 2*EditWidth + LabelWidth)
			{
				_label.Location  = new Point(0, _cols.Bottom);
				_rows.Location   = new Point(0, _label.Bottom);
				result.Height    = 3 * EditHeight;
				result.Width     = EditWidth;
			}
			else
			{
				_label.Location  = new Point(_cols.Bounds.Right, 0);
				_rows.Location   = new Point(_label.Bounds.Right, 0);
				result.Height    = EditHeight;
				result.Width     = 2 * EditWidth + LabelWidth;
			}
			Size = result;

			return result;

		}

		private void _cols_ValueChanged(object sender, System.EventArgs e)
		{
			if (_inSetValue) 
				return;
			
			OnPropertyValueChanged(ColsPropId, _cols.Value);
			// The flag is set after reporting. The first change since the last LostFocus is
			// therefore sent with no flag, and later ones are sent as Transient until LostFocus
			// clears the flag.
			_incrementalUpdate	= true;
		}

		private void _cols_LostFocus(object sender, System.EventArgs e)
		{
			_incrementalUpdate = false;
		}

		private void _rows_ValueChanged(object sender, System.EventArgs e)
		{
			if (_inSetValue) 
				return;
			
			OnPropertyValueChanged(RowsPropId, _rows.Value);
			_incrementalUpdate	= true;
		}

		private void _rows_LostFocus(object sender, System.EventArgs e)
		{
			_incrementalUpdate = false;
		}

		protected void SetCurValue(WC.PropertyCollection propertyCollection)
		{
			_inSetValue = true;

			decimal cols = Convert.ToDecimal(propertyCollection.CurrentValue(ColsPropId));
			decimal rows = Convert.ToDecimal(propertyCollection.CurrentValue(RowsPropId));

			// Values are clamped first because NumericUpDown.Value throws when set outside Minimum
			// and Maximum. A stored 25 shows as 20, and a null, which Convert.ToDecimal reads as
			// 0, becomes 1.
			if (cols < _cols.Minimum)
				cols = _cols.Minimum;
			else if (cols > _cols.Maximum)
				cols = _cols.Maximum;
			// _curValue keeps the loaded value, so a later user edit is reported only if it
			// differs from it.
			_cols.Value = _curValue[ColsPropId] = cols;

			if (rows < _rows.Minimum)
				rows = _rows.Minimum;
			else if (rows > _rows.Maximum)
				rows = _rows.Maximum;
			_rows.Value = _curValue[RowsPropId] =	rows;
			
			_inSetValue = false;
		}

		/// <summary>
		/// Only signal OnPropertyValueChanged if it actually changed
		/// </summary>
		/// <param name="id"></param>
		/// <param name="value"></param>
		protected void OnPropertyValueChanged(int id, decimal value)
		{
			// The id indexes _curValue directly, so only ColsPropId and RowsPropId are valid; the
			// decimal is cast to int when it is sent.
			if (value == _curValue[id])
				return;

			_curValue[id] = value;

			if (PropertyValueChanged != null)
				PropertyValueChanged(this, id, (int)value, _incrementalUpdate ? WC.PropertyEditorChangeFlag.Transient : WC.PropertyEditorChangeFlag.None);
		}

		protected override void Dispose( bool disposing )
		{
			// The tooltip is not among Controls, so it is released here.
			if(_tip != null)
			{
                _tip.Dispose();
				_tip = null;
			}

			base.Dispose( disposing );
		}
	}
}
