/*
 * Lets the user pick an integer in a range with a track bar, while a label under it shows the
 * current value. InitializeDialog sets the range, steps, end labels and an optional formatting
 * callback. Scrolling, dragging and the mouse wheel update CurrentValue, which IntResult returns,
 * and each of them refreshes the label.
 */
#region Using directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using PelteMex.Atom;

#endregion

namespace PelteMex.Dialogs
{
	/// <summary>
	/// Dialog for picking a number with a slider.
	/// </summary>
	public class NumberSlider : PelteMex.CoreDialogs.WindowsDialogFormWrapper, PelteMex.Atom.ISliderNumberPicker
	{
		/// <summary>
		/// Kept equal to the slider's Value by each path that moves it, and returned by IntResult.
		/// </summary>
		public int CurrentValue;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button _cancelBtn;
		private System.Windows.Forms.Button _okBtn;
		private System.Windows.Forms.TrackBar _valueSlider;
		private System.Windows.Forms.Label _lowLabel;
		private System.Windows.Forms.Label _hiLabel;
		private System.Windows.Forms.Label _valueLabel;

		private PelteMex.Atom.SliderValueCallback SystemDialogFactory_SliderValue;
		/// <summary>
		/// When a handler is attached, it formats the label ahead of the callback given to
		/// InitializeDialog.
		/// </summary>
		public event NumberSliderValueFn SliderValue;

		public NumberSlider()
		{
			InitializeComponent();
            // Wheel turns over the slider or over the form both go to the same handler.
            _valueSlider.MouseWheel += new MouseEventHandler(_valueSlider_MouseWheel);
            MouseWheel += new MouseEventHandler(_valueSlider_MouseWheel);
		}
        void _valueSlider_MouseWheel(object sender, MouseEventArgs e)
        {
            // Delta counts 120 per notch, and each scroll line moves one LargeChange. One notch up
            // with 3 lines and LargeChange 5 moves 50 to 65. Integer division drops partial
            // notches, so Delta 30 gives 90/120 = 0 and no move.
            int numScrollLines = (e.Delta * SystemInformation.MouseWheelScrollLines) / 120;
            int value = _valueSlider.Value + (numScrollLines * _valueSlider.LargeChange);
            // Clamped because TrackBar.Value throws when set outside Minimum..Maximum.
            if (value < _valueSlider.Minimum) value = _valueSlider.Minimum;
            if (value > _valueSlider.Maximum) value = _valueSlider.Maximum;
            _valueSlider.Value = CurrentValue = value;
            ResetValueLabel();
        }
		/// <param name="title">The title for the dialog</param>
		/// <param name="val">what to initially display in the box</param>
        public NumberSlider(string title, int val, int lowRange, int hiRange, int inc, string lowLabel, string hiLabel)
			: this()
		{
			// inc serves as both the tick/arrow step and the page step, with no formatting
			// callback.
			InitializeDialog(title, lowLabel, hiLabel, lowRange, hiRange, val, inc, inc, null);
		}


		private void _valueSlider_Scroll(object sender, System.EventArgs e)
		{
			CurrentValue = _valueSlider.Value;
			ResetValueLabel();
		}

		public void ResetValueLabel()
		{
			// The SliderValue event wins, then the stored callback, then the plain number.
			string valueToDisplay = "";
					if( SliderValue != null )
				valueToDisplay = SliderValue( _valueSlider.Value );
			else if( SystemDialogFactory_SliderValue != null )
				valueToDisplay = SystemDialogFactory_SliderValue( _valueSlider.Value );
			else
				valueToDisplay = _valueSlider.Value.ToString();
			_valueLabel.Text = valueToDisplay;
		}


		public void InitializeDialog( string prompt, string lowValString, string hiValString,
			int low, int hi, int val, int increment, int pageSize, SliderValueCallback valueFn )
		{
			this.Text = prompt;
			// The range is set before Value because a value outside the current range throws; val
			// itself must lie within low..hi.
			_valueSlider.SetRange( low, hi );
			_valueSlider.TickFrequency = increment;
			_valueSlider.Value = CurrentValue = val;
			// The arrow keys step by increment; the page keys and the wheel handler by pageSize.
			_valueSlider.SmallChange = increment;
			_valueSlider.LargeChange = pageSize;
			_lowLabel.Text = lowValString;
			_hiLabel.Text = hiValString;
			SystemDialogFactory_SliderValue = valueFn;
			ResetValueLabel();
		}



		public int IntResult { get { return CurrentValue; } }


		#region Utility Functions
		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._cancelBtn = new System.Windows.Forms.Button();
			this._okBtn = new System.Windows.Forms.Button();
			this._valueSlider = new System.Windows.Forms.TrackBar();
			this._lowLabel = new System.Windows.Forms.Label();
			this._hiLabel = new System.Windows.Forms.Label();
			this._valueLabel = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this._valueSlider)).BeginInit();
			this.SuspendLayout();
			// 
			// _cancelBtn
			// 
			this._cancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this._cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelBtn.Location = new System.Drawing.Point(241, 118);
			this._cancelBtn.Name = "_cancelBtn";
			this._cancelBtn.Size = new System.Drawing.Size(75, 23);
			this._cancelBtn.TabIndex = 2;
			this._cancelBtn.Text = "Cancel";
			this._cancelBtn.UseVisualStyleBackColor = true;
			// 
			// _okBtn
			// 
			this._okBtn.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this._okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._okBtn.Location = new System.Drawing.Point(160, 118);
			this._okBtn.Name = "_okBtn";
			this._okBtn.Size = new System.Drawing.Size(75, 23);
			this._okBtn.TabIndex = 1;
			this._okBtn.Text = "OK";
			this._okBtn.UseVisualStyleBackColor = true;
			// 
			// _valueSlider
			// 
			this._valueSlider.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
									| System.Windows.Forms.AnchorStyles.Right));
			this._valueSlider.Location = new System.Drawing.Point(38, 14);
			this._valueSlider.Name = "_valueSlider";
			this._valueSlider.Size = new System.Drawing.Size(252, 45);
			this._valueSlider.TabIndex = 0;
			this._valueSlider.Scroll += new System.EventHandler(this._valueSlider_Scroll);
			// 
			// _lowLabel
			// 
			this._lowLabel.AutoSize = true;
			this._lowLabel.Location = new System.Drawing.Point(35, 53);
			this._lowLabel.Name = "_lowLabel";
			this._lowLabel.Size = new System.Drawing.Size(35, 13);
			this._lowLabel.TabIndex = 9;
			this._lowLabel.Text = "label1";
			this._lowLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// _hiLabel
			// 
			this._hiLabel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this._hiLabel.AutoSize = true;
			this._hiLabel.Location = new System.Drawing.Point(255, 53);
			this._hiLabel.Name = "_hiLabel";
			this._hiLabel.Size = new System.Drawing.Size(35, 13);
			this._hiLabel.TabIndex = 10;
			this._hiLabel.Text = "label1";
			this._hiLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// _valueLabel
			// 
			this._valueLabel.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
									| System.Windows.Forms.AnchorStyles.Right));
			this._valueLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this._valueLabel.Location = new System.Drawing.Point(76, 49);
			this._valueLabel.Name = "_valueLabel";
			this._valueLabel.Size = new System.Drawing.Size(173, 22);
			this._valueLabel.TabIndex = 11;
			this._valueLabel.Text = "label1";
			this._valueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// NumberSlider
			// 
			this.AcceptButton = this._okBtn;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this._cancelBtn;
			this.ClientSize = new System.Drawing.Size(328, 153);
			this.Controls.Add(this._valueLabel);
			this.Controls.Add(this._hiLabel);
			this.Controls.Add(this._lowLabel);
			this.Controls.Add(this._valueSlider);
			this.Controls.Add(this._cancelBtn);
			this.Controls.Add(this._okBtn);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NumberSlider";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "NumberSlider";
			((System.ComponentModel.ISupportInitialize)(this._valueSlider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#endregion
	}
}
