using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.WinControls
{
	public class NumericPropertyEditor : PropertyNumericUpDown, IPropertyPaneEditor
	{
		public const int ValuePropId = 0;

		protected decimal _curValue;
		protected ToolTip _tip;

		private bool _inSetValue = false;
		private bool _incrementalUpdate = false;

		public event PropertyEditorValueChangedEvent PropertyValueChanged;

		//Attach to the current PropertyCollection
		public virtual Control Attach(PropertyCollection propertyCollection, string displayName)
		{
			if (this._tip != null)
				this._tip.Dispose();
			this._tip = new ToolTip();
			_tip.InitialDelay = 0;
			_tip.ReshowDelay = 0;
			_tip.ShowAlways = true;
			_tip.SetToolTip(this, displayName);

			SetCurValue(propertyCollection);
			return this;
		}

		public void RefreshValue(PropertyCollection propertyCollection)
		{
			SetCurValue(propertyCollection);
		}

		public virtual Size SetControlSize(int availableWidth)
		{
			return Size;
		}

		public NumericPropertyEditor()
			: base()
		{
			Size = new Size(TextBoxWidth, 20);
		}

		protected virtual int TextBoxWidth
		{
			get { return 150; }
		}

		//called by our constructor and the reset value
		protected void SetCurValue(PropertyCollection propertyCollection)
		{
			// A null (mixed) value converts to 0. A value outside Minimum..Maximum makes the Value
			// setter throw.
			decimal value = Convert.ToDecimal(propertyCollection.CurrentValue(ValuePropId));
			_inSetValue = true;
			// _inSetValue stops OnTextChanged from echoing this change back as a user edit.
			this.Value = _curValue = value;
			_inSetValue = false;
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			_incrementalUpdate = false;
			base.OnLostFocus(e);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);

			if (_inSetValue)
				return;

			// Only values that differ from _curValue are reported, so re-entered equal values are
			// dropped.
			OnPropertyValueChanged(Value);

			//A slightly unusual case for doing an incremental update - the control updating the value
			//  and the control reading the value being the same when there are multiple instances -
			//  we can't - for instance -  do a set on each keydown becaues the closed loop nature means
			//  that the control's get will always return the last thing it set badly confusing the state
			//  of the set on the master object.   To achieve incrementalupdate for this type of editor
			//  we need to fall back to the incremental update flag.
			_incrementalUpdate = true;
		}

		protected virtual object GetValue(decimal value)
		{
			return _curValue;
		}

		protected void OnPropertyValueChanged(decimal value)
		{
			if (value != _curValue)
			{
				_curValue = value;
				if (PropertyValueChanged != null)
				{
					PropertyValueChanged(this, ValuePropId, GetValue(value), _incrementalUpdate ? PropertyEditorChangeFlag.Incremental : PropertyEditorChangeFlag.None);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (_tip != null)
			{
				_tip.Dispose();
				_tip = null;
			}

			base.Dispose(disposing);
		}
	}
}
