/*
 * Modal prompt reused for text, auto-complete text, password and numeric input. Each Get method
 * calls Init to choose one of three input controls stacked at the same spot, then runs ShowDialog
 * and reads the result only on OK. Init records the InputType, which RequestString later uses to
 * decide which control to read.
 */
using System;
using System.Windows.Forms;

namespace PelteMex.WinControls
{
	public partial class StringRequest : Form
	{
        #region Getting text

        public bool GetText(string title, string textTitle, string input, out string text)
        {
            Init(InputType.Text, title, textTitle, input);
            
            // Any result other than OK, including closing with Escape through CancelButton, yields
            // null and false.
            if (ShowDialog() != DialogResult.OK)
            {
                text = null;
                return false;
            }

            text = this.RequestString;
            return true;
        }

        public bool GetText(string title, string textTitle, string input, AutoCompleteStringCollection autoCompleteCollection, out string text)
        {
            Init(InputType.AutoCompleteText, title, textTitle, input);
            // Set after Init, which only fills and shows the combo box; the combo box's designer
            // settings complete from this custom source.
            _comboBox.AutoCompleteCustomSource = autoCompleteCollection;

            if (ShowDialog() != DialogResult.OK)
            {
                text = null;
                return false;
            }

            text = this.RequestString;
            return true;
        }

        public bool GetPassword(string title, string textTitle, string input, out string text)
        {
            Init(InputType.Password, title, textTitle, input);

            if (ShowDialog() != DialogResult.OK)
            {
                text = null;
                return false;
            }

            text = this.RequestString;
            return true;
        }

        /// <summary>
        /// Text from the combo box or text box is trimmed, so input of only spaces gives an empty
        /// string. Numeric input is the decimal's ToString, formatted for the current culture.
        /// </summary>
        public string RequestString
        {
            get 
            {
                if (_type == InputType.AutoCompleteText)
                {
                    return _comboBox.Text.Trim();
                }
                else if (_type == InputType.Numeric)
                {
                    return _numberBox.Value.ToString();
                }
                return _textBox.Text.Trim();
            }
        }

        #endregion

        #region Getting numbers

        public bool GetInt(string title, string textTitle, ref int value, int minValue, int maxValue)
        {
            Init(InputType.Numeric, title, textTitle);

            _numberBox.Minimum = minValue;
            _numberBox.Maximum = maxValue;

            // The value is clamped before it is assigned, because NumericUpDown throws when Value
            // lies outside Minimum..Maximum. The ref argument is changed here, so after a cancel
            // the caller still holds the clamped value.
            if (value < minValue) { value = minValue; }
            if (value > maxValue) { value = maxValue; }

            _numberBox.Value = value;
            // Selects the displayed number so that typing replaces it instead of inserting.
            _numberBox.Select(0, 1000);

            if (ShowDialog() != DialogResult.OK)
            {
                return false;
            }

            value = (int) _numberBox.Value;
            return true;
        }

        public bool GetFloat(string title, string textTitle, ref float value, float minValue, float maxValue)
        {
            Init(InputType.Numeric, title, textTitle);

            // Converting a float to decimal throws OverflowException for NaN, infinity or
            // magnitudes beyond decimal's range.
            _numberBox.Minimum = (decimal)minValue;
            _numberBox.Maximum = (decimal)maxValue;

            if (value < minValue) { value = minValue; }
            if (value > maxValue) { value = maxValue; }

            _numberBox.Value = (decimal)value;
            _numberBox.Select(0, 1000);

            if (ShowDialog() != DialogResult.OK)
            {
                return false;
            }

            // Casting back through decimal can differ slightly from what the user typed when the
            // decimal has no exact float equivalent.
            value = (float)_numberBox.Value;
            return true;
        }

        public bool GetDouble(string title, string textTitle, ref double value, double minValue, double maxValue)
        {
            Init(InputType.Numeric, title, textTitle);

            _numberBox.Minimum = (decimal)minValue;
            _numberBox.Maximum = (decimal)maxValue;

            if (value < minValue) { value = minValue; }
            if (value > maxValue) { value = maxValue; }

            _numberBox.Value = (decimal)value;
            _numberBox.Select(0, 1000);

            if (ShowDialog() != DialogResult.OK)
            {
                return false;
            }

            value = (double)_numberBox.Value;
            return true;
        }

        #endregion

        #region Members

        public StringRequest()
		{
			InitializeComponent();
		}

        #endregion

        #region Private

        /// <summary>
        /// Runs the shared setup first so the right control is visible. It then fills and selects
        /// the initial text for the text kinds; numeric callers set Value themselves.
        /// </summary>
        void Init(InputType type, string title, string textTitle, string text)
        {
            Init(type, title, textTitle);

            if (type == InputType.AutoCompleteText)
            {
                _comboBox.Text = text;
                _comboBox.SelectAll();
            }
            else if (type == InputType.Text || type == InputType.Password)
            {
                _textBox.Text = text;
                _textBox.SelectAll();
            }
        }

        void Init(InputType type, string title, string textTitle)
        {
            _type = type;

            this.Text = title;
            _textLabel.Text = textTitle;

            Control inputControl = null;

            // The three controls overlap at the same position, so every control except the chosen
            // one is hidden.
            Control[] allInputControls = new Control[] { _textBox, _comboBox, _numberBox };

            if (type == InputType.AutoCompleteText)
            {
                inputControl = _comboBox;
            }
            else if (type == InputType.Numeric)
            {
                inputControl = _numberBox;
            }
            else
            {
                if (type == InputType.Password)
                {
                    // Only Password sets a mask character.
                    _textBox.PasswordChar = '*';
                }
                inputControl = _textBox;
            }

            foreach (Control ic in allInputControls)
            {
                ic.Visible = (ic == inputControl);
            }

            inputControl.Focus();
          }

        #endregion


    }
}
