using System;
using System.Windows.Forms;
using System.Drawing;

namespace PelteMex.WinControls
{
	public class PropertyPaneDropdownEditor : PropertyDropDown, IPropertyPaneEditor
	{
		/// <summary>
		/// Sub-editor id whose value this editor holds in _curVal and paints.
		/// </summary>
		protected int _defaultSubId = 0;
		protected object _curVal;
		protected PropertyCollection _propCollection;

		protected ToolTip _toolTip;

		//When set, every value change after the first one is reported as incremental until the editor loses focus.
		protected bool SupportIncrementalUpdate = false;
		bool _incrementalUpdate = false;
		/// <summary>
		/// Flags reported with every change; Incremental is added after the first change when
		/// SupportIncrementalUpdate is on.
		/// </summary>
		protected PropertyEditorChangeFlag _changeFlags = PropertyEditorChangeFlag.ValueAlreadySet;

		public PropertyPaneDropdownEditor()
			: base()
		{
			_toolTip = new ToolTip();
			ResetToolTip(true, false, null);
		}

		//Editors are reused for the life of the application and reattached each time the selection changes -
		//  remove the old tooltips when they are no longer needed so they don't build up with every attach.
		private void ResetToolTip(bool props, bool remove)
		{
			// Keeps the current tip text while clearing, so a removal does not lose the display
			// name.
			ResetToolTip(props, remove, _toolTip != null ? _toolTip.GetToolTip(this) : null);
		}

		private void ResetToolTip(bool props, bool remove, string text)
		{
			if (_toolTip == null)
				return;
			if (props)
			{
				_toolTip.InitialDelay = 0;
				_toolTip.ReshowDelay = 0;
				_toolTip.ShowAlways = true;
			}
			if (remove)
			{
				_toolTip.RemoveAll();
			}
			if (!String.IsNullOrEmpty(text))
				_toolTip.SetToolTip(this, text);
		}

		public event PropertyEditorValueChangedEvent PropertyValueChanged;

		//Attach to the current PropertyCollection
		public virtual Control Attach(PropertyCollection propertyCollection, string displayName)
		{
			// Clears old tips before setting the new display name, so repeated attaches do not
			// pile them up.
			ResetToolTip(false, true, displayName);
			_propCollection = propertyCollection;
			_curVal = _propCollection.CurrentValue(_defaultSubId);

			return this;
		}

		public virtual void RefreshValue(PropertyCollection propertyCollection)
		{
		}


		public virtual Size SetControlSize(int availableWidth)
		{
			if (! AllowResize)
				return Size;
			// Width is in window units.
			if (availableWidth > 300)
				availableWidth = 300;
			// Width is clamped to the range 30..300, so 20 becomes 30 and 500 becomes 300.
			if (availableWidth < 30)
				availableWidth = 30;
			if (availableWidth == Size.Width)
				return Size;

			Size newSize = new Size(availableWidth, Size.Height);
			Size = newSize;

			return newSize;
		}

		public bool AllowResize = true;

		//mimic the overall data mask used by other added editors.
		protected virtual void PaintValue(System.Drawing.Graphics g, System.Drawing.Rectangle bounds, object value)
		{
		}


		//called by the DropdownPortal when a control in the portal has changed
		public void SetValue(object value)
		{
			SetValue(_defaultSubId, value);
		}

		public void SetValue(int subEditorId, object value)
		{
			if (subEditorId == _defaultSubId)
				_curVal = value;
			// Passes true so the shown value is read back from the first object after the write.
			_propCollection.SetValue(subEditorId, value, true);
			Invalidate();
			OnPropertyValueChanged(subEditorId, value);
		}

		protected void OnPropertyValueChanged(object value)
		{
			OnPropertyValueChanged(_defaultSubId, value);
		}

		//Editors should use this routine to update _curVal with the last set that they made - this
		//  ensures that we can update all the related values.   Note that the curVal is retained in
		//  this class - so updating the controls means reading the existing current value....
		protected void OnPropertyValueChanged(int subEditorId, object value)
		{
			_curVal = value;
			if (PropertyValueChanged != null)
			{
				// The first change of a focus session is never marked Incremental.
				PropertyValueChanged(this, subEditorId, value, _incrementalUpdate ? _changeFlags|PropertyEditorChangeFlag.Incremental : _changeFlags);
			}

			if ( SupportIncrementalUpdate )
				_incrementalUpdate = true;
		}

		#region Default handlers
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// Throws if painted before Attach, because _propCollection is still null.
			PaintValue(e.Graphics, _contentRect, _propCollection.CurrentValue(_defaultSubId));
		}


		protected override void OnLostFocus(EventArgs e)
		{
			ResetToolTip(false, true);

			// The next change after the editor loses focus is reported as non-incremental again.
			_incrementalUpdate = false;
			base.OnLostFocus(e);
		}
		#endregion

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
