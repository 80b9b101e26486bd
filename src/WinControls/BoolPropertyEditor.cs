/*
 * A check box edits the boolean property with id 0 of a PropertyCollection. Attach and
 * RefreshValue load the value through SetCurValue, and a user click compares the new CheckState
 * with the last loaded or reported one before raising PropertyValueChanged.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace PelteMex.WinControls
{
    public class BoolPropertyEditor : CheckBox, IPropertyPaneEditor, IDisposable
    {
        public const int BoolPropId = 0;

        protected bool _invalidateOnSelect;

        /// <summary>
        /// Last state loaded or reported; a click that leaves CheckState equal to it raises no
        /// event.
        /// </summary>
        private CheckState _curValue;

        public event PropertyEditorValueChangedEvent PropertyValueChanged;

        #region IPropertyPaneEditor Members

        public Control Attach(PropertyCollection propertyCollection, string displayName)
        {
            Text = displayName;            
            SetCurValue(propertyCollection);

            return this;
        }

        public void RefreshValue(PropertyCollection propertyCollection)
        {
            SetCurValue(propertyCollection);
        }

        public Size SetControlSize(int availableWidth)
        {
            return Size;
        }

        #endregion

        public BoolPropertyEditor()
        {
            AutoSize = true;
        }

        protected void SetCurValue(PropertyCollection propertyCollection)
        {
            // A null property value shows as Indeterminate, true as Checked and false as
            // Unchecked.
            CheckState checkValue = CheckState.Indeterminate;

            object val = propertyCollection.CurrentValue(BoolPropId);
            if (val != null)
            {
                checkValue = ((bool)val) ? CheckState.Checked : CheckState.Unchecked;
            }

            _curValue = checkValue;

            // Setting CheckState here raises no PropertyValueChanged, since only OnClick calls
            // OnPropertyValueChanged.
            CheckState = checkValue;
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);

            OnPropertyValueChanged();
        }

        private void OnPropertyValueChanged()
        {            
            CheckState val = CheckState;
            if (val != _curValue)
            {
                _curValue = val;
                if (PropertyValueChanged != null)
                {
                    // Checked is sent as true and any other state as false; the flag is Invalidate
                    // only when a subclass set _invalidateOnSelect.
                    PropertyValueChanged(this, BoolPropId, _curValue == CheckState.Checked ? true : false, _invalidateOnSelect ? PropertyEditorChangeFlag.Invalidate : PropertyEditorChangeFlag.Normal);
                }
            }
        }
    }
}
