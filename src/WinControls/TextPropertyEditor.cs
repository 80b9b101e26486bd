using System;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Native;

namespace PelteMex.WinControls
{
	public class TextPropertyEditor : TextBox, IPropertyPaneEditor
	{
        // If this user hasn't typed in a valid value after this amount of time (in milliseconds),
        // we will assume the user is done typing and response will be provided.
        static private int INVALID_VALUE_TIMEOUT = 1500;
		public const int TextPropId = 0;

		protected string _curValue;
		protected ToolTip _tip;

		private bool _inSetValue = false;
        private bool _incrementalUpdate = false;

        // If _currentValueValid is false, act accordingly if the value isn't made valid for
        // INVALID_VALUE_TIMEOUT milliseconds.
        private string _validValue;
        private bool _currentValueValid = false;
        private bool _attemptingPropSet = false;
        private Timer _makeValidTimer = null;
		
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

            // Always considered valid due to special handling of keypress. This could change, though.
            this.StopInvalidTimer();
            this._currentValueValid = true;
            this._attemptingPropSet = false;
            this._validValue = String.Empty;
			SetCurValue(propertyCollection);

            return this;
		}

		public void RefreshValue(PropertyCollection propertyCollection)
		{
			SetCurValue(propertyCollection);
		}

		public virtual Size SetControlSize(int availableWidth)
		{
			// Width is in window units.
			if (availableWidth > 300)
				availableWidth = 300;
			Size = new Size(availableWidth, Height);
			return Size;
		}

		public TextPropertyEditor()
			: base()
		{
            Size = new Size(TextBoxWidth, 20);
            _makeValidTimer = new Timer();
            _makeValidTimer.Interval = INVALID_VALUE_TIMEOUT;
            _makeValidTimer.Tick += new EventHandler(_makeValidTimer_Tick);
		}

        /// <summary>
        /// Stop an active "make valid" time in case the user does the right thing before
        /// the time is expired.
        /// </summary>
        private void StopInvalidTimer()
        {
            this._makeValidTimer.Enabled = false;
            this._makeValidTimer.Stop();
        }

        /// <summary>
        /// Start a "make valid" timer. We need this in situations where this only matters after the user
        /// is done typing - otherwise errors will show up that don't represent a problem.
        /// </summary>
        private void StartInvalidTimer()
        {
            this.StopInvalidTimer();
            this._makeValidTimer.Enabled = true;
            this._makeValidTimer.Start();
        }

        /// <summary>
        /// Handler for our MakeValidTimer. If the user doesn't respond properly - i.e don't type a good value after
        /// INVALID_VALUE_TIME, go ahead to do the default behavior, which is to send the pending value to the property.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _makeValidTimer_Tick( object sender, EventArgs e )
        {
            this.StopInvalidTimer();

            if ( ! this._currentValueValid )
                this.OnPropertyValueChanged( this._validValue );
        }

        protected virtual int TextBoxWidth
        {
            get { return 150; }
        }

		//called by our constructor and the reset value
		protected void SetCurValue(PropertyCollection propertyCollection)
		{
			object value = propertyCollection.CurrentValue(TextPropId);
			string text;
			if (value != null)
				text = value.ToString();
			else
				text = "";

            // While our own set is in progress, the text counts as valid only if the object gives
            // back exactly what was typed.
            if ( this._attemptingPropSet )
                this._currentValueValid = text == this._curValue;

            if ( this._currentValueValid )
            {
                this.StopInvalidTimer();
                this._inSetValue = true;
                // _inSetValue stops OnTextChanged from reporting this programmatic change as a
                // user edit.
                this.Text = this._curValue = text;
                this._inSetValue = false;
            }
            else
            {
                // Hold onto the value we are going to send to the provider if it not resolved
                // before the timer is up.
                this._validValue = text;
                // The rejected value is held and sent if typing stays invalid for the whole
                // timeout, 1500 ms, or when focus is lost.
                this.StartInvalidTimer();
            }
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
            _incrementalUpdate = false;
            if ( !this._currentValueValid )
            {
                this.StopInvalidTimer();
                OnPropertyValueChanged( this._validValue );
            }

			base.OnLostFocus(e);
		}

		protected override void OnTextChanged( EventArgs e )
		{
			base.OnTextChanged(e);

			if (_inSetValue)
				return;

            // Every keystroke is reported; only the first one of a focus session is marked
            // non-incremental.
            OnPropertyValueChanged(Text);

            //A slightly unusual case for doing an incremental update - the control updating the value
			//  and the control reading the value being the same when there are multiple instances -
			//  we can't - for instance -  do a set on each keydown becaues the closed loop nature means
			//  that the control's get will always return the last thing it set badly confusing the state
			//  of the set on the master object.   To achieve incrementalupdate for this type of editor
			//  we need to fall back to the incremental update flag.
			_incrementalUpdate = true;
		}

		// Trap the return key and send it to tab
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if ((msg.Msg == NativeMethods.WM_KEYDOWN) && (keyData == Keys.Return))
			{
				// Enter is turned into Tab so focus moves on and the lost-focus handling runs.
				SendKeys.Send("\t");
				return true;
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		protected virtual object GetValue(string text)
		{
			// The base class ignores the text and returns _curValue, which the caller has just set
			// from it.
			return _curValue;
		}

		protected void OnPropertyValueChanged(string text)
        {
			if (text != _curValue)
            {
				_curValue = text;
				if (PropertyValueChanged != null)
                {
					object value = GetValue(_curValue);
					// A null value is not reported, but _curValue is already updated, so the same
					// text is not sent again.
					if (value != null)
                    {
                        this._attemptingPropSet = true;
                        PropertyValueChanged(this, TextPropId, value, _incrementalUpdate ? PropertyEditorChangeFlag.Incremental : PropertyEditorChangeFlag.None);
                        this._attemptingPropSet = false;
                    }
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

            if (_makeValidTimer != null)
            {
                _makeValidTimer.Dispose();
                _makeValidTimer = null;
            }

            base.Dispose(disposing);
        }
    }
}
