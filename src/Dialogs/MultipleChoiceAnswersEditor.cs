/*
 * Edits a private copy of a question's answers and keeps a CheckedListBox and a text box in step
 * with that collection. While code itself changes the list or the text box, the _filling flag is
 * raised, so the change handlers neither write back nor mark a change. Every add, remove or move
 * rebuilds the list through FillList, which then refreshes the buttons and the text through
 * UpdateControls. Each change the user makes sets _answersChanged, which the caller reads together
 * with EditedAnswers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Atom;
using Button = System.Windows.Forms.Button;
using TextBox = System.Windows.Forms.TextBox;

namespace PelteMex.Dialogs
{
	/// <summary>
	/// Dialog that edits the answers of a multiple choice question on a copy of them: text, which
	/// answers are correct (the checked ones), adding, removing and ordering. After an OK result
	/// the caller reads EditedAnswers when AnswersChanged is set.
	/// </summary>
	public class MultipleChoiceAnswersEditor : Form
	{
		private MultipleChoiceAnswerCollection _answers;
		private bool _answersChanged;
		/// <summary>
		/// True while code, not the user, is changing the list or the text box.
		/// </summary>
		private bool _filling;

		private CheckedListBox _answerList;
		private TextBox _answerText;
		private Button _addButton;
		private Button _removeButton;
		private Button _upButton;
		private Button _downButton;
		private Button _okButton;
		private Button _cancelButton;

		public bool AnswersChanged { get { return _answersChanged; } }

		public MultipleChoiceAnswerCollection EditedAnswers { get { return _answers; } }

		public MultipleChoiceAnswersEditor(MultipleChoiceAnswerCollection answers)
		{
			InitializeComponent();

			// A question always hands in its collection; without one there is nothing to add to.
			if (answers != null)
			{
				// The copy has the same owner and is filled by Copy, so edits land on it and not
				// on the collection that was passed in.
				_answers = new MultipleChoiceAnswerCollection(answers.Owner);
				_answers.Copy(answers);
			}
			// With no collection the list stays empty, Add is disabled and EditedAnswers stays
			// null.
			_addButton.Enabled = _answers != null;
			FillList(0);
		}

		private void FillList(int selIndex)
		{
			_filling = true;
			_answerList.Items.Clear();
			if (_answers != null)
			{
				foreach (MultipleChoiceAnswer answer in _answers)
					_answerList.Items.Add(answer.Text, answer.Correct);
			}
			// Clamps the selection to the last row. An empty list gives -1, meaning no selection.
			_answerList.SelectedIndex = Math.Min(selIndex, _answerList.Items.Count - 1);
			_filling = false;
			UpdateControls();
		}

		private void UpdateControls()
		{
			int sel = _answerList.SelectedIndex;
			_removeButton.Enabled = _answerText.Enabled = sel >= 0;
			_upButton.Enabled = sel > 0;
			// Up is enabled only below the first row and Down only above the last, so MoveSelected
			// never steps outside the collection.
			_downButton.Enabled = sel >= 0 && sel < _answerList.Items.Count - 1;
			_filling = true;
			// Loading the text under _filling keeps _answerText_TextChanged from writing it back
			// and marking the answers as changed.
			_answerText.Text = sel >= 0 ? _answers[sel].Text : "";
			_filling = false;
		}

		private void _answerList_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!_filling)
				UpdateControls();
		}

		private void _answerList_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			if (_filling)
				return;
			// ItemCheck is raised before the check state changes, so the new state comes from
			// e.NewValue.
			_answers[e.Index].Correct = e.NewValue == CheckState.Checked;
			_answersChanged = true;
		}

		private void _answerText_TextChanged(object sender, EventArgs e)
		{
			int sel = _answerList.SelectedIndex;
			if (_filling || sel < 0)
				return;
			_answers[sel].Text = _answerText.Text;
			_filling = true;
			// Replacing the list item also changes the list, so its handlers are held off while it
			// happens.
			_answerList.Items[sel] = _answerText.Text;
			_filling = false;
			_answersChanged = true;
		}

		private void _addButton_Click(object sender, EventArgs e)
		{
			// The default text numbers the new answer after the existing ones: with two answers it
			// is "Answer 3".
			_answers.Add("Answer " + (_answers.Count + 1));
			_answersChanged = true;
			FillList(_answers.Count - 1);
			_answerText.Focus();
			// Selecting the default text lets the first keystroke replace it.
			_answerText.SelectAll();
		}

		private void _removeButton_Click(object sender, EventArgs e)
		{
			int sel = _answerList.SelectedIndex;
			_answers.Remove(_answers[sel]);
			_answersChanged = true;
			FillList(sel);
		}

		private void MoveSelected(int step)
		{
			int sel = _answerList.SelectedIndex;
			MultipleChoiceAnswer moved = _answers[sel];
			// Swaps the two answers. Moving row 0 down swaps answers 0 and 1 and then selects row
			// 1.
			_answers[sel] = _answers[sel + step];
			_answers[sel + step] = moved;
			_answersChanged = true;
			FillList(sel + step);
		}

		private void _upButton_Click(object sender, EventArgs e)
		{
			MoveSelected(-1);
		}

		private void _downButton_Click(object sender, EventArgs e)
		{
			MoveSelected(1);
		}

		private void InitializeComponent()
		{
			_answerList = new CheckedListBox();
			_answerText = new TextBox();
			_addButton = new Button();
			_removeButton = new Button();
			_upButton = new Button();
			_downButton = new Button();
			_okButton = new Button();
			_cancelButton = new Button();
			SuspendLayout();
			_answerList.Name = "_answerList";
			_answerText.Name = "_answerText";
			_addButton.Name = "_addButton";
			_removeButton.Name = "_removeButton";
			_upButton.Name = "_upButton";
			_downButton.Name = "_downButton";
			_okButton.Name = "_okButton";
			_cancelButton.Name = "_cancelButton";

			_answerList.Location = new Point(12, 12);
			_answerList.Size = new Size(260, 154);
			_answerList.CheckOnClick = true;
			_answerList.SelectedIndexChanged += new EventHandler(_answerList_SelectedIndexChanged);
			_answerList.ItemCheck += new ItemCheckEventHandler(_answerList_ItemCheck);

			_answerText.Location = new Point(12, 174);
			_answerText.Size = new Size(260, 20);
			_answerText.TextChanged += new EventHandler(_answerText_TextChanged);

			Button[] side = { _addButton, _removeButton, _upButton, _downButton };
			string[] names = { "&Add", "&Remove", "Move &Up", "Move &Down" };
			EventHandler[] clicks = { _addButton_Click, _removeButton_Click, _upButton_Click, _downButton_Click };
			for (int i = 0; i < side.Length; i++)
			{
				side[i].Text = names[i];
				side[i].Location = new Point(284, 12 + i * 30);
				side[i].Size = new Size(80, 23);
				side[i].Click += clicks[i];
				Controls.Add(side[i]);
			}

			_okButton.Text = "OK";
			_okButton.DialogResult = DialogResult.OK;
			_okButton.Location = new Point(208, 210);
			_okButton.Size = new Size(75, 23);

			_cancelButton.Text = "Cancel";
			_cancelButton.DialogResult = DialogResult.Cancel;
			_cancelButton.Location = new Point(289, 210);
			_cancelButton.Size = new Size(75, 23);

			AcceptButton = _okButton;
			CancelButton = _cancelButton;
			ClientSize = new Size(376, 245);
			Controls.Add(_answerList);
			Controls.Add(_answerText);
			Controls.Add(_okButton);
			Controls.Add(_cancelButton);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Multiple Choice Answers";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
