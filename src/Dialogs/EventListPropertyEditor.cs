/*
 * Property pane editor control for the action script of the selected atoms. A split button opens
 * the action editor, and a yellow scrolling text pane below it previews the script text. Attach
 * collects the selected atoms as event owners, asks the app manager for their default action
 * script event and fills the preview. Editing, through the button or a double-click on the
 * preview, fetches the event again, refills the preview and raises PropertyValueChanged with
 * Commit. The drop arrow collapses or expands the preview; that state is saved under one settings
 * key shared by every instance, and each toggle raises DropChanged and a ResizeControl value
 * change.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace PelteMex.Dialogs
{
    public partial class EventListPropertyEditor : UserControl, PelteMex.WinControls.IPropertyPaneEditor
    {
        // settings for the child controls (actions, word storage) is saved based on the specific property id
        // since so many different pane editors may use the same control
        // use numbers higher than the top possible property pane id
        public const int EventListSettingsId = Int32.MaxValue - 1;   // for ability to store settings

        /// <summary>
        /// Property id used both to read the current value from the collection and to report value
        /// changes.
        /// </summary>
        public const int ValuePropId = 0;

        public event EventHandler DropChanged;

        TextScroller actionPreview;

        PelteMex.AppManager.AppMngr _appMngr = null;
        System.Collections.Generic.List<PelteMex.Atom.IScriptEventOwner> _eventOwnerList = null;
        PelteMex.Atom.ScriptEvent _editEvent = null;
        bool _showActions = false;

        PelteMex.WinControls.PropertyCollection _propertyCollection = null;
        protected object _curValue = null;

        /// <summary>
        /// Height the control had while expanded, remembered on collapse so that expanding restores
        /// it; while it is still -1, expanding keeps the current height.
        /// </summary>
        int _cachedHeight = -1;

        public EventListPropertyEditor()
        {
            this.InitializeComponent();

            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.BackColor = System.Drawing.SystemColors.Control;

            // set up the action preview pane
            int buttonHeight = this.buttonEdit.Height;
            // The preview fills the client area below the button: with button height b and client
            // height h it starts at y = b and is h − b high.
            this.actionPreview = new TextScroller(0, buttonHeight, ClientRectangle.Width, ClientRectangle.Height - buttonHeight);
            this.actionPreview.Font = new System.Drawing.Font("Arial", 9, System.Drawing.FontStyle.Italic);
            this.actionPreview.BackColor = System.Drawing.Color.LightYellow;
            this.Controls.Add(this.actionPreview);
            // Double-clicking the preview starts the same edit as the button's main part.
            this.actionPreview.MouseDoubleClick += new MouseEventHandler(actionPreview_MouseDoubleClick);

            // display the list based on the saved setting
            bool isCollapsed = this.GetCollapsedSetting();
            // The setting stores the collapsed state and defaults to true, so the preview starts
            // hidden unless it was last left open; construction neither writes the setting nor
            // raises events.
            ToggleDropState(!isCollapsed, false, false);
        }

        public bool ShowPreview
        {
            get {return _showActions;}
            // Setting the property goes through the saving toggle, so it persists the state and
            // raises the events even when the value does not change.
            set { ToggleDropState(value); }
        }

        private bool GetCollapsedSetting()
        {
            // The key joins a fixed prefix with EventListSettingsId, so every instance reads and
            // writes the same collapsed flag.
            string SETTINGNAME = (@"CollapsedPropertyGroup_" + EventListSettingsId.ToString());
            return PelteMex.LWData.LWDataManager.Settings.GetBoolean(string.Format(SETTINGNAME), true);
        }

        private void SaveCollapsedSetting(bool value)
        {
            string SETTINGNAME = (@"CollapsedPropertyGroup_" + EventListSettingsId.ToString());
            PelteMex.LWData.LWDataManager.Settings.SetBoolean(string.Format(SETTINGNAME), value);
        }

        private void OnPropertyValueChanged()
        {
            // Reports _curValue as it was read at Attach, with the Commit flag; the edit itself
            // has already been made by the app manager.
            if (this.PropertyValueChanged != null)
                this.PropertyValueChanged(this, ValuePropId, _curValue, PelteMex.WinControls.PropertyEditorChangeFlag.Commit);
        }

        public event PelteMex.WinControls.PropertyEditorValueChangedEvent PropertyValueChanged;

        #region PelteMex.WinControls.IPropertyPaneEditor Members

        public virtual System.Windows.Forms.Control Attach(PelteMex.WinControls.PropertyCollection propertyCollection, string displayName)
        {
            _propertyCollection = propertyCollection;
            // Precondition: the collection's Tag must be an AppMngr, because _appMngr is used
            // below without a null check.
            _appMngr = (_propertyCollection.Tag as PelteMex.AppManager.AppMngr);
            _eventOwnerList = new System.Collections.Generic.List<PelteMex.Atom.IScriptEventOwner>();

            // build list of all atoms that are seleceted
            PelteMex.WinControls.PropertyInstanceList pil = _propertyCollection.Default;
            if (pil != null && pil.Count > 0)
            {
                for (int i = 0; i < pil.Count; i++)
                {
                    // Only owners that are Atoms are kept and other owners are skipped, so the
                    // list can end up empty.
                    PelteMex.Atom.Atom a = pil[i].Owner as PelteMex.Atom.Atom;
                    if (a != null)
                    {
                        _eventOwnerList.Add(a);
                    }
                }
            }

            _curValue = propertyCollection.CurrentValue(ValuePropId);
            // This event may be null; the preview then stays empty and EditItem returns at once.
            _editEvent = _appMngr.GetDefaultActionScriptEvent(_eventOwnerList);

            this.PopulatePreview();
            return this;
        }

        public void RefreshValue(PelteMex.WinControls.PropertyCollection propertyCollection)
        {
        }

        public System.Drawing.Size SetControlSize(int availableWidth)
        {
            // Width is capped at 300: when 450 is offered, the button, the preview and the control
            // all become 300 wide. The height is left as the drop state set it.
            if (availableWidth > 300)
                availableWidth = 300;  // no reason to let this control get too big

            this.actionPreview.Width = availableWidth;
            this.buttonEdit.Width = availableWidth;

            this.Width = availableWidth;
            return this.Size;
        }

        #endregion

        private void PopulatePreview()
        {
            // With no current value the preview is not kept open, so it is collapsed, saved and
            // announced before the pane is refilled.
            if (_showActions && _curValue == null)
                ToggleDropState(false);

            this.actionPreview.Clear();

            // The script is passed through MakeASCIIViewableText before display; when there is no
            // event or no script, the pane stays cleared.
            if ((_editEvent != null) && (_editEvent.Script != null))
                this.actionPreview.AddLine(PelteMex.Atom.TextContent.MakeASCIIViewableText(_editEvent.Script));
        }

        private void EditItem()
        {
            if (_editEvent == null)
                return;

            // EditActionScript reports whether an edit was accepted; only then are the preview and
            // the value change updated.
            if (_appMngr.EditActionScript(_eventOwnerList))
            {
                // get again because it points to a copy of some sort
                _editEvent = _appMngr.GetDefaultActionScriptEvent(_eventOwnerList);

                this.PopulatePreview();
                this.OnPropertyValueChanged();
            }
        }

        private void ToggleDropState(bool showactions, bool setsetting, bool sendevents)
        {
            _showActions = showactions;

            // The setting holds the inverse of the shown state, that is, whether the preview is
            // collapsed.
            if (setsetting)
                this.SaveCollapsedSetting(!showactions);

            if (_showActions)
            {
                if (_cachedHeight != -1)
                    this.Height = _cachedHeight;

                this.actionPreview.Visible = true;
            }
            else
            {
                // Only a height greater than the button's is cached, so collapsing twice keeps the
                // expanded height and does not overwrite it with the button height.
                if (this.Height > this.buttonEdit.Height)
                    _cachedHeight = this.Height;
                this.Height = this.buttonEdit.Height;

                this.actionPreview.Visible = false;
            }

            if (sendevents)
            {
                if (this.DropChanged != null)
                    this.DropChanged(this, EventArgs.Empty);

                // The ResizeControl change is sent only when there is a current value, which is
                // the same guard the drop click uses.
                if ((this.PropertyValueChanged != null) && (_curValue != null))
                    this.PropertyValueChanged(this, ValuePropId, _curValue, PelteMex.WinControls.PropertyEditorChangeFlag.ResizeControl);
            }
        }

        private void ToggleDropState(bool showactions)
        {
            this.ToggleDropState(showactions, true, true);
        }

        private void actionPreview_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            this.EditItem();
        }

        private void buttonEdit_DropClick(object sender, EventArgs e)
        {
            if (_curValue == null)
                return;

            this.ToggleDropState(!_showActions);
        }

        private void buttonEdit_ButtonClick(object sender, EventArgs e)
        {
            this.EditItem();
        }
    }
}
