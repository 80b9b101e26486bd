/*
 * Base panel for the settings dialog that tracks whether its edits need saving and offers spin-box
 * helpers for measured values. The dialog calls LoadSettings when the form loads and SaveSettings
 * on OK. Subclasses do their work in OnLoadSettings and OnSaveSettings and call MarkDirty when the
 * user edits. While loading, MarkDirty and MarkClean do nothing, so values put into controls by
 * OnLoadSettings don't count as edits. A panel with ParentDepency set also marks dirty the panel
 * of its parent tree node, which it finds through the node kept in its Tag.
 */
using System;
using System.Windows.Forms;
using PelteMex.Core;
using PelteMex.WinControls;

namespace PelteMex.Dialogs
{
    public class AtlasSettingsControl : UserControl
    {
        private BasicAtlasSettings _owner = null;
        private bool Dirty = false;            // Indicates whether settings changed
        private bool _inLoad = false;
        private bool _loaded = false;		// Set when we've been loaded, used to avoid repeatedly loading
        private bool _saved = false;		// Set when we've been saved, used to avoid repeatedly saving
        /// <summary>
        /// When true, MarkDirty also dirties the panel of the parent tree node, so a parent whose
        /// saved data depends on this panel is saved as well.
        /// </summary>
        public bool ParentDepency = false;

        public AtlasSettingsControl()
        {
        }

        public BasicAtlasSettings Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        public bool IsDirty
        {
            get
            {
                return Dirty;
            }
        }

        public void SaveSettings()
        {
            // Only a dirty panel that has not yet saved calls OnSaveSettings. Either way the flags
            // end up cleared and saved, so a second call does nothing.
            if (Dirty && (!_saved))
                OnSaveSettings();

            Dirty = false;
            _saved = true;
        }

        public void LoadSettings()
        {
            if (_loaded)
                return;

            // _inLoad stays true for the whole of OnLoadSettings, so MarkDirty calls made while
            // the controls are being filled are ignored.
            _inLoad = true;
            Dirty = false;

            OnLoadSettings();

            _inLoad = false;
            _loaded = true;
        }

        public bool Loading
        {
            get
            {
                return _inLoad;
            }
        }

        protected void MarkDirty()
        {
            if (!Loading)
            {
                Dirty = true;

                // Mark any parent that is dependent on settings from this control
                // dirty as well
                if (ParentDepency)
                {
                    // The tree keeps this panel's node in its Tag. With no node, or with a node at
                    // the top level, only this panel is marked.
                    DvControlTree.DvControlTreeNode node = this.Tag as DvControlTree.DvControlTreeNode;
                    if (node != null)
                    {
                        System.Windows.Forms.TreeNode coreTreeNode = node.Node;

                        if (coreTreeNode.Parent != null)
                        {
                            coreTreeNode = coreTreeNode.Parent;

                            node = coreTreeNode.Tag as DvControlTree.DvControlTreeNode;
                            if (node != null)
                            {
                                // The recursive call dirties the parent and goes further up only
                                // if that parent also has ParentDepency set. It has no effect
                                // while that parent is itself loading.
                                AtlasSettingsControl atlasParent = node.Panel as AtlasSettingsControl;
                                if (atlasParent != null)
                                    atlasParent.MarkDirty();
                            }
                        }
                    }
                }
            }
        }

        protected void MarkClean()
        {
            if (!Loading)
                Dirty = false;
        }

        protected virtual void OnSaveSettings()
        {
        }

        protected virtual void OnLoadSettings()
        {
        }

        /// <summary>
        /// Reads the spin box as a number in curUnit and converts it to destUnit. A null control
        /// yields 0.
        /// </summary>
        protected static double GetSpinCtrlVal(NumericUpDown spinCtrl, UnitType curUnit, UnitType destUnit)
        {
            if (spinCtrl == null)
                return 0;

            Unit value = new Unit((double)spinCtrl.Value, curUnit);
            return value.To(destUnit).Value;
        }

        protected static void SetupSpinCtrl(NumericUpDown spinCtrl, int minVal, int maxVal, double val)
        {
            if (spinCtrl == null)
                return;

            // The range is set before Value because NumericUpDown rejects a value outside Minimum
            // and Maximum. For example, min 1, max 50 and val 72.5 give 50, and val 0 gives 1.
            spinCtrl.Minimum = minVal;
            spinCtrl.Maximum = maxVal;

            // Keep the value inside the allowed range
            decimal value = (decimal)val;
            if (value < spinCtrl.Minimum)
                value = spinCtrl.Minimum;
            if (value > spinCtrl.Maximum)
                value = spinCtrl.Maximum;

            spinCtrl.Value = value;
        }

        protected static void SetSpinCtrlUnit(NumericUpDown spinCtrl, Label label, UnitType prevUnit, UnitType newUnit)
        {
            if (label != null)
                label.Text = Enum.GetName(typeof(UnitType), newUnit);

            if (spinCtrl == null)
                return;

            // The limits and the value are converted together, so the control keeps the same
            // physical range and setting in the new unit.
            Unit minUnit = new Unit((double)spinCtrl.Minimum, prevUnit).To(newUnit);
            Unit maxUnit = new Unit((double)spinCtrl.Maximum, prevUnit).To(newUnit);
            Unit curUnit = new Unit((double)spinCtrl.Value, prevUnit).To(newUnit);

            spinCtrl.Minimum = (decimal)minUnit.Value;
            spinCtrl.Maximum = (decimal)maxUnit.Value;
            spinCtrl.Value = (decimal)curUnit.Value;

            // Choose precision for the new unit
            int decimalPlaces;
            decimal increment;
            if (newUnit == UnitType.Pixels || newUnit == UnitType.Twips || newUnit == UnitType.Points)
            {
                decimalPlaces = 0;
                increment = 1m;
            }
            else if (newUnit == UnitType.Inches)
            {
                decimalPlaces = 2;
                increment = 0.01m;
            }
            else
            {
                decimalPlaces = 1;
                increment = 0.1m;
            }

            spinCtrl.DecimalPlaces = decimalPlaces;
            spinCtrl.Increment = increment;
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // AtlasSettingsControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "AtlasSettingsControl";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
