/*
 * A drop-down-list combo box edits the property with id 0 of a PropertyCollection. Attach rebuilds
 * the tooltip and items, lets subclasses add items, then selects the current value. InValue and
 * OutValue convert between stored values and list items, and a user selection raises
 * PropertyValueChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.WinControls
{
	public class SelectionPropertyEditor : DvComboBox, IPropertyPaneEditor, IDisposable
	{
		public const int ValuePropId = 0;

		protected const int ComboHeight = 20;

		/// <summary>
		/// Set while SetCurValue changes SelectedItem, so a programmatic selection raises neither
		/// PropertyValueChanged nor SelectedIndexChanged.
		/// </summary>
		private bool _inSetValue;
		protected object _curValue;
		protected ToolTip _toolTip;
		protected bool _invalidateOnSelect;

		public SelectionPropertyEditor()
		{
			// ComboWidth is virtual, so subclasses that return 100 get a 100 by 20 box.
			Size = new Size(ComboWidth, ComboHeight);
			DropDownHeight = 200;
			DropDownStyle = ComboBoxStyle.DropDownList;
		}

		protected virtual int ComboWidth
		{
			get
			{
				return 150;
			}
		}

		protected virtual void AddItems(PropertyCollection propertyCollection)
		{
		}

		public event PropertyEditorValueChangedEvent PropertyValueChanged;

		public virtual Control Attach(PropertyCollection propertyCollection, string displayName)
		{
			// The previous Attach's tooltip is disposed before a new one is made, so repeated
			// Attach calls keep a single tooltip.
			if (_toolTip != null)
			{
				_toolTip.Dispose();
			}

			Items.Clear();

			_toolTip = new ToolTip();
			_toolTip.InitialDelay = 0;
			_toolTip.ReshowDelay = 0;
			_toolTip.ShowAlways = true;
			_toolTip.SetToolTip(this, displayName);

			// Items must be added before SetCurValue, which selects one of them.
			AddItems(propertyCollection);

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

		protected virtual object InValue(object val)
		{
			return val;
		}

		protected virtual object OutValue(object val)
		{
			return val;
		}

		protected void SetCurValue(PropertyCollection propertyCollection)
		{
			_curValue = propertyCollection.CurrentValue(ValuePropId);
			_inSetValue = true;
			SelectedItem = InValue(_curValue);
			_inSetValue = false;
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			if (_inSetValue)
			{
				return;
			}

			// The event carries the converted value, and the base call runs afterwards, so
			// SelectedIndexChanged handlers see _curValue already updated.
			_curValue = OutValue(SelectedItem);

			OnPropertyValueChanged();

			base.OnSelectedIndexChanged(e);
		}

		protected void OnPropertyValueChanged()
		{
			if (_inSetValue)
			{
				return;
			}

			if (PropertyValueChanged != null)
			{
				PropertyValueChanged(this, ValuePropId, _curValue, _invalidateOnSelect ? PropertyEditorChangeFlag.Invalidate : PropertyEditorChangeFlag.Normal);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (_toolTip != null)
			{
				_toolTip.Dispose();
				_toolTip = null;
			}

			base.Dispose(disposing);
		}
	}
}
