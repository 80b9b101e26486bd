/*
 * Edits a property holding a multiple-choice answer collection from a property pane. The value is
 * shown as the collection's text summary inside a button-style dropdown, and clicking the dropdown
 * opens a modal answers editor. The editor is seeded from _curVal, which RefreshValue loads from
 * the property collection. Its result is written back through SetValue only when the dialog
 * returns OK and reports a change.
 */
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Core;
using PelteMex.Atom;
using PelteMex.WinControls;

namespace PelteMex.Dialogs
{
    public class MultipleChoiceAnswersPropEditor : PropertyPaneDropdownEditor
    {
        /// <summary>
        /// Any value that isn't an answer collection falls back to the fixed placeholder text.
        /// </summary>
        private string GetStringFromValue(object value)
        {
            MultipleChoiceAnswerCollection answers = value as MultipleChoiceAnswerCollection;
            if (answers != null)
            {
                return answers.PropRepresentation();
            }
            
            return "No Answers";
        }

        public MultipleChoiceAnswersPropEditor()
            : base()
        {
            DropDownStyle = Style.Button;
            SizeForContent(150, 15);
        }

        /// <summary>
        /// Gets the most up-to-date value from the collection
        /// </summary>
        public override void RefreshValue(PropertyCollection propertyCollection)
        {
            object val = propertyCollection.CurrentValue(_defaultSubId);
            _curVal = val;
        }
        
        protected override void PaintValue(Graphics g, Rectangle bounds, object value)
        {
            if (_propCollection != null && value != null)
            {
                g.DrawString(GetStringFromValue(value), SystemFonts.DefaultFont, Brushes.Black, bounds);
            }
        }
        
        protected override void OnShowDropdown( bool show , Point p)
        {
            MultipleChoiceAnswersEditor editor = new MultipleChoiceAnswersEditor(_curVal as MultipleChoiceAnswerCollection);
            if (editor.ShowDialog() == DialogResult.OK && editor.AnswersChanged)
            {
                SetValue(editor.EditedAnswers);
            }
        }
    }
}
