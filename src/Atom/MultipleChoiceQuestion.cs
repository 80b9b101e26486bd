/*
 * Implements an editable multiple-choice question atom: a Label child holds the question, and
 * MultipleChoiceAnswer children hold the choices, which are mirrored in the _answers collection.
 * SetChildren keeps that collection and Children in step, either reading answers back from
 * Children (after loading, copying or creating the question label) or pushing _answers into
 * Children (after answers are added, removed or replaced), and it converts older Checkbox children
 * into answers. LayoutQuestion splits the client area into a question rectangle and an answers
 * rectangle around a draggable Divider, and SetAnswersRects tiles the visible answers in a row or
 * a column. Most property setters end in PendLayout, while OnUpdateLayout runs LayoutQuestion.
 * IsCorrect and IsCompletelyCorrect grade which answers are checked, and Load and Save carry the
 * settings to and from XML.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using PelteMex.Core;
using PelteMex.Themes;
using PelteMex.WinControls;

namespace PelteMex.Atom
{
    /// <summary>
    /// An AtomOpen whose children are one question Label plus the answer atoms; the constructor
    /// removes AcceptChildren, so children are managed only through SetChildren and the answer
    /// methods.
    /// </summary>
    public class MultipleChoiceQuestion : AtomOpen
    {
        #region Members

        /// <summary>
        /// Element names matched case-insensitively in Load; correctIdx is only ever read, never
        /// written by Save, so a file that has it is rewritten without it.
        /// </summary>
        private const string XmlNode_Randomize = "randomize";
        private const string XmlNode_CorrectIdx = "correctIdx";
        private const string XmlNode_NumVisible = "numVisible";
        private const string XmlNode_AnswerImageSize = "answerImageSize";
        private const string XmlNode_Selectable = "selectable";

        /// <summary>
        /// Element name Save writes around the whole question, also returned by XmlNode_ObjectProp.
        /// </summary>
        public static string XmlNode_Object = "MultipleChoiceQuestion";

        /// <summary>
        /// Comma-separated list of answer indices read from the correctIdx element; it is consulted
        /// only when SetChildren converts Checkbox children, through IsCorrect(int, string).
        /// </summary>
        private string _oldCorrectIdxString = "";
        /// <summary>
        /// Element names for the layout and orientation settings, used by both Load and Save.
        /// </summary>
        private string XmlNode_Layout = "layout";
        private string XmlNode_Orientation = "orientation";
        /// <summary>
        /// Written as the version attribute by Save; Load reads that attribute but does not use the
        /// result.
        /// </summary>
        private string XmlVersion = "1.0";

        /// <summary>
        /// GetAnswers clears _answers and refills it from Children; AddAnswers keeps _answers as it
        /// is and rebuilds the answer children from it.
        /// </summary>
        private enum SetChildrenOp { GetAnswers, AddAnswers };

        private Label _question;
        /// <summary>
        /// Answers in index order; SetCorrect, RemoveAnswer and SetVisibility index into this
        /// collection, not into the randomized view returned by Answers.
        /// </summary>
        private MultipleChoiceAnswerCollection _answers;
        private MultipleChoiceLayout _layout;
        private Orientation _orientation;
        private bool _randomizePositions;
        /// <summary>
        /// Re-entrancy guard for SetChildren, because AddChild and RemoveChildrenExcept run while
        /// it walks Children.
        /// </summary>
        private bool _inSetChildren;
        /// <summary>
        /// -1 means not yet known and is replaced by the answer count at the end of SetChildren; a
        /// value equal to the count means every answer is shown.
        /// </summary>
        private int _numVisible;
        private int _answerImageSize;
        /// <summary>
        /// Splits the question area from the answers area; its Location is negative until the first
        /// layout places it, and a positive Location overrides the measured question size in
        /// AdjustForDivider.
        /// </summary>
        private Divider _divider;
        /// <summary>
        /// Starting thickness only; LayoutQuestion lowers it to QuestionAnswerSpacing - 2 whenever
        /// it is larger.
        /// </summary>
        private int DividerThickness = 2;
        /// <summary>
        /// Follows Selected in design mode and gates drawing in OnDraw.
        /// </summary>
        private bool _drawDivider;
        /// <summary>
        /// True from an EditInPlace press on the divider until mouse up or Finish; while set, mouse
        /// moves drag the divider instead of going to the base class.
        /// </summary>
        private bool _dividerPressed;
        /// <summary>
        /// Set with _dividerPressed but cleared only on Finish, so after a drag ends, hovering over
        /// the divider no longer shows the split cursor until the edit finishes.
        /// </summary>
        private bool _editStarted;

        /// <summary>
        /// Upper bound in pixels for QuestionAnswerSpacing.
        /// </summary>
        private int _maxSpacing = 20;

        /// <summary>
        /// Results of the last LayoutQuestion pass; InitDivider reads their edges to make the first
        /// placement of the divider.
        /// </summary>
        private Rectangle _answersRect;
        private Rectangle _questionRect;

        #endregion

        #region Construction

        /// <summary>
        /// Base construction used by every other constructor, so these defaults hold before any
        /// Load or answer list is applied.
        /// </summary>
        public MultipleChoiceQuestion(MainWindow main)
            : base(main)
        {
            // Sizable and EditInPlace are what allow the divider drag handled in EditInPlace and
            // OnMouseMove.
            AddCapabilities(Capability.Selectable | Capability.EditInPlace | Capability.Sizable);
            RemoveCapabilities(Capability.AcceptChildren);

            SelectedAnswer = null;

            _question = null;
            _answers = new MultipleChoiceAnswerCollection(this);
            _layout = MultipleChoiceLayout.QuestionAboveAnswers;
            _orientation = Orientation.Horizontal;
            // -1 marks the visible count as unset; SetChildren replaces it with the number of
            // answers.
            _numVisible = -1;

            _drawDivider = false;
            // Created in every instance so that Load, Save, OnDraw and CopyOrClone can use it
            // without null checks.
            _divider = new Divider(this);
            _divider.Thickness = DividerThickness;
        }
        public MultipleChoiceQuestion(MainWindow main, bool bDisplay) : this(main) { }
        public MultipleChoiceQuestion(MainWindow main, XPathNavigator node) : this(main, node, false) { }
        /// <summary>
        /// Loads straight after the defaults are set, so any value missing from the XML keeps its
        /// constructor default.
        /// </summary>
        public MultipleChoiceQuestion(MainWindow main, XPathNavigator node, bool bDisplay)
            : this(main)
        {
            Load(node, bDisplay);
        }
        /// <summary>
        /// Builds a question from plain strings; correctIdx is used as an index into the answers
        /// just added and is applied only when answers is non-null.
        /// </summary>
        public MultipleChoiceQuestion(MainWindow main, string question, string[] answers, int correctIdx)
            : this(main)
        {
            _question = new Label(main, question, GetTextFormattingStyle(), HorizontalJust.Left, VerticalJust.Center, Rectangle.Empty);

            if (answers != null)
            {
                for (int a = 0; a < answers.Length; a++)
                {
                    _answers.Add(answers[a]);
                }
                // SetCorrect also picks radio buttons or checkboxes through SetAnswerStyle and
                // requests a layout.
                SetCorrect(correctIdx);
            }

            // Runs even without answers so the question label becomes a child and the first layout
            // happens.
            OnAnswersChanged();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the question text.
        /// </summary>
        public string QuestionText
        {
            // Returns an empty string when no question label exists yet.
            get
            {
                if (_question == null) { return ""; }
                return _question.Text;
            }
            // An existing label is updated in place; otherwise a new label is made and
            // SetChildren(GetAnswers) adds it as a child, because no Label is found among the
            // children.
            set
            {
                if (_question != null)
                {
                    _question.Text = value;
                    // Answers cache rendered images, which are dropped so they are redrawn after
                    // the question changes.
                    ResetLiveImages();
                }
                else
                {
                    _question = new Label(_mainWindow, value, GetTextFormattingStyle(),
                        HorizontalJust.Left, VerticalJust.Center, Rectangle.Empty);
                    SetChildren(SetChildrenOp.GetAnswers);
                }

                PendLayout();
            }
        }
        /// <summary>
        /// Gets or sets the question markup.
        /// </summary>
        public string QuestionMarkup
        {
            get
            {
                if (_question == null) { return ""; }
                return _question.GetText(GetTextType.DocumentMarkup, true, true, true);
            }
            set
            {
                if (_question != null)
                {
                    _question.SetMarkupText(value);
                    ResetLiveImages();
                }
                else
                {
                    // The label starts empty and then takes the markup, so formatting in the
                    // markup is parsed by the label itself.
                    _question = new Label(_mainWindow, "", GetTextFormattingStyle(),
                        HorizontalJust.Left, VerticalJust.Center, Rectangle.Empty);
                    _question.SetMarkupText(value);
                    SetChildren(SetChildrenOp.GetAnswers);
                }

                PendLayout();
            }
        }

        /// <summary>
        /// Gets or sets the layout.
        /// </summary>
        public MultipleChoiceLayout Layout
        {
            // Only a real change does anything; setting the same layout again leaves the divider
            // where the user put it.
            get { return _layout; }
            set
            {
                if (_layout != value)
                {
                    MultipleChoiceLayout oldLayout = _layout;
                    _layout = value;
                    // _layout is assigned first because InitDivider compares the old layout with
                    // the current one to mirror or keep the divider position.
                    InitDivider(oldLayout);
                    ResetLiveImages();
                    PendLayout();
                }
            }
        }
        /// <summary>
        /// Gets or Sets the orientation.
        /// </summary>
        public Orientation AnswerOrientation
        {
            get { return _orientation; }
            set
            {
                if (_orientation != value)
                {
                    _orientation = value;
                    ResetLiveImages();
                    PendLayout();
                }
            }
        }
        /// <summary>
        /// Gets or sets the selected MultipleChoiceAnswer.
        /// </summary>
        public MultipleChoiceAnswer SelectedAnswer { get; set; }
        /// <summary>
        /// Gets or sets the Answers.
        /// </summary>
        public MultipleChoiceAnswerCollection Answers
        {
            // In random order the z-ordered view is returned, so index positions seen by callers
            // can differ from the ones in _answers.
            get
            {
                if (_randomizePositions)
                {
                    return _answers.ZOrderedAnswers;
                }
                else
                {
                    return _answers;
                }
            }
            set
            {
                // Measured before the copy changes the count; if all answers were shown, -1 lets
                // SetChildren reset the visible count to the new total, e.g. 3 of 3 shown and 5
                // answers copied in gives 5 visible.
                bool allVisible = (_numVisible == _answers.Count);
                _answers.Copy(value);

                if (allVisible)
                {
                    _numVisible = -1;
                }
                else
                {
                    // Otherwise the earlier limit is kept and reapplied to the new answers,
                    // clamped to their count.
                    SetVisibility();
                }

                OnAnswersChanged();
            }
        }
        /// <summary>
        /// Gets the answers that are visible.
        /// </summary>
        public MultipleChoiceAnswerCollection VisibleAnswers
        {
            // When every answer is shown the live collection itself is returned; otherwise a new
            // collection of the non-hidden answers is built on each call.
            get
            {
                if (_numVisible == _answers.Count) { return _answers; }

                MultipleChoiceAnswerCollection visible = new MultipleChoiceAnswerCollection(this);

                foreach (MultipleChoiceAnswer answer in _answers)
                {
                    if (!(answer.Hidden))
                    {
                        visible.Add(answer);
                    }
                }

                return visible;
            }
        }
        /// <summary>
        /// Gets the answers that are correct.
        /// </summary>
        public MultipleChoiceAnswerCollection CorrectAnswers
        {
            // A fresh collection on every call, in _answers order; SetVisibility and
            // SetAnswerStyle depend on this order and on the count.
            get
            {
                MultipleChoiceAnswerCollection collection = new MultipleChoiceAnswerCollection(this);

                foreach (MultipleChoiceAnswer answer in _answers)
                {
                    if (answer.Correct)
                    {
                        collection.Add(answer);
                    }
                }

                return collection;
            }
        }
        /// <summary>
        /// Gets the answers that are not correct.
        /// </summary>
        public MultipleChoiceAnswerCollection IncorrectAnswers
        {
            // Same order as _answers, which SetVisibility relies on when it hides incorrect
            // answers from the end.
            get
            {
                MultipleChoiceAnswerCollection collection = new MultipleChoiceAnswerCollection(this);

                foreach (MultipleChoiceAnswer answer in _answers)
                {
                    if (!(answer.Correct))
                    {
                        collection.Add(answer);
                    }
                }

                return collection;
            }
        }

        /// <summary>
        /// Gets or sets the number of answer choices visible.
        /// </summary>
        public int NumVisible
        {
            get { return _numVisible; }
            // SetVisibility may clamp the stored value, so reading it back can give a different
            // number, e.g. 10 with 4 answers reads back as 4.
            set
            {
                if (_numVisible != value)
                {
                    _numVisible = value;
                    SetVisibility();
                    PendLayout();
                }
            }
        }
        /// <summary>
        /// Gets or sets the size of the answer image.
        /// </summary>
        public int AnswerImageSize
        {
            // Applied to every answer as CheckSize when GetMaxAnswerExtent measures them.
            get { return _answerImageSize; }
            set
            {
                if (_answerImageSize != value)
                {
                    _answerImageSize = value;
                    PendLayout();
                }
            }
        }
        /// <summary>
        /// Gets or sets the order of the answers.
        /// </summary>
        public bool RandomOrder
        {
            get
            {
                return _randomizePositions;
            }
            // No equality check, so each assignment reapplies visibility and layout; the shuffle
            // itself happens only in OnActivate outside design mode.
            set
            {
                _randomizePositions = value;

                // Visibility is recomputed only when some answers are hidden.
                if (_numVisible < _answers.Count) { SetVisibility(); }

                PendLayout();
            }
        }

        /// <summary>
        /// Gets or sets the horizontal justification.
        /// </summary>
        public HorizontalJust HorzJust
        {
            // Justification lives on the question label, so without a label the getter gives Left
            // and the setter does nothing; SetAnswersRects also uses it to place the answer block.
            get
            {
                if (_question == null) { return HorizontalJust.Left; }

                return _question.HorzJust;
            }
            set
            {
                if (_question != null)
                {
                    _question.HorzJust = value;
                    PendLayout();
                }
            }
        }
        /// <summary>
        /// Gets or sets the vertical justification.
        /// </summary>
        public VerticalJust VertJust
        {
            // As HorzJust, with Top as the value when there is no label.
            get
            {
                if (_question == null) { return VerticalJust.Top; }

                return _question.VertJust;
            }
            set
            {
                if (_question != null)
                {
                    _question.VertJust = value;
                    PendLayout();
                }
            }
        }
        /// <summary>
        /// Gets or sets the layout of the checkbox 
        /// relative to the answer label.
        /// </summary>
        public SmartSymLayout AnswerLayout
        {
            // The first answer stands for all of them; with no answers the default symbol-left
            // layout is reported.
            get
            {
                if (_answers.Count > 0)
                {
                    if (_answers[0] != null) { return _answers[0].SymbolLayout; }
                }

                return SmartSymLayout.LabelRightSymbolLeft;
            }
            // Every answer gets the same layout, and the text of each is justified away from its
            // symbol; layouts without a case keep the current justification.
            set
            {
                foreach (MultipleChoiceAnswer answer in _answers)
                {
                    if (answer != null)
                    {
                        answer.SymbolLayout = value;
                        // Symbol below the label pushes the text to the top, symbol above pushes
                        // it to the bottom; left and right are handled the same way on the
                        // horizontal axis.
                        switch (value)
                        {
                            case SmartSymLayout.BottomCenter:
                                answer.VertJust = VerticalJust.Top;
                                break;
                            case SmartSymLayout.TopCenter:
                                answer.VertJust = VerticalJust.Bottom;
                                break;
                            case SmartSymLayout.LabelLeftSymbolRight:
                                answer.HorzJust = HorizontalJust.Right;
                                break;
                            case SmartSymLayout.LabelRightSymbolLeft:
                                answer.HorzJust = HorizontalJust.Left;
                                break;
                            default:
                                break;
                        }
                        
                    }
                }
                PendLayout();
            }
        }

        /// <summary>
        /// Gets or sets the font.
        /// </summary>
        public override Font Font
        {
            // Without a question label the font comes from the text formatting style, so
            // QuestionAnswerSpacing still has a font height to work from.
            get
            {
                if (_question == null) { return GetTextFormattingStyle().FontDescr.GetFont(); }
                return _question.Font;
            }
            // Applied to the label and every answer; only Invalidate is called here, not
            // PendLayout.
            set
            {
                if (_question != null) { _question.Font = value; }
                foreach (MultipleChoiceAnswer answer in _answers) { answer.Font = value; }
                Invalidate();
            }
        }
        /// <summary>
        /// Gets or sets the text color.
        /// </summary>
        public override Color TextColor
        {
            // Same pattern as Font: read from the label or the style, written to the label and
            // every answer.
            get
            {
                if (_question == null) { return GetTextFormattingStyle().TheColor; }
                return _question.TextColor;
            }
            set
            {
                if (_question != null) { _question.TextColor = value; }
                foreach (MultipleChoiceAnswer answer in _answers) { answer.TextColor = value; }
                Invalidate();
            }
        }
        /// <summary>
        /// Gets or sets the text background color.
        /// </summary>
        public override Color TextBackgroundColor
        {
            get
            {
                if (_question == null) { return GetTextFormattingStyle().BackgroundColor; }
                return _question.TextBackgroundColor;
            }
            set
            {
                if (_question != null) { _question.TextBackgroundColor = value; }
                foreach (MultipleChoiceAnswer answer in _answers) { answer.TextBackgroundColor = value; }
                Invalidate();
            }
        }
        /// <summary>
        /// Gets or sets the shape.
        /// </summary>
        public ThemeEnumRef<ShapeType> Shape
        {
            // The first answer represents the shape of all answers; an empty theme reference is
            // returned when there are none.
            get
            {
                if (_answers.Count > 0) { return _answers[0].Shape; }
                return new ThemeEnumRef<ShapeType>();
            }
            // Shape can change answer sizes, so a layout is requested; the colour and gradient
            // setters below skip that step.
            set
            {
                foreach (MultipleChoiceAnswer answer in _answers) { answer.Shape = value; }
                PendLayout();
            }
        }
        /// <summary>
        /// Gets or sets the shape color.
        /// </summary>
        public ThemeColorRef BgColor
        {
            get
            {
                if (_answers.Count > 0) { return _answers[0].BgColor; }
                return new ThemeColorRef();
            }
            set
            {
                foreach (MultipleChoiceAnswer answer in _answers) { answer.BgColor = value; }
            }
        }
        /// <summary>
        /// Gets or sets the shape gradient.
        /// </summary>
        public ThemeEnumRef<ThemeGradient> BgGradient
        {
            get
            {
                if (_answers.Count > 0) { return _answers[0].BgGradient; }
                return new ThemeEnumRef<ThemeGradient>();
            }
            set
            {
                foreach (MultipleChoiceAnswer answer in _answers) { answer.BgGradient = value; }
            }
        }
        /// <summary>
        /// Gets or sets the shape gradient color.
        /// </summary>
        public ThemeColorRef BgGradientColor
        {
            get
            {
                if (_answers.Count > 0) { return _answers[0].BgGradientColor; }
                return new ThemeColorRef();
            }
            set
            {
                foreach (MultipleChoiceAnswer answer in _answers) { answer.BgGradientColor = value; }
            }
        }

        /// <summary>
        /// Gets or sets the border color.
        /// </summary>
        public ThemeColorRef BorderColor
        {
            // Border settings follow the same first-answer pattern; only BorderWidth requests a
            // layout, since it is the one that affects size.
            get
            {
                if (_answers.Count > 0) { return _answers[0].BorderColor; }
                return new ThemeColorRef();
            }
            set
            {
                foreach (MultipleChoiceAnswer answer in _answers) { answer.BorderColor = value; }
            }
        }
        /// <summary>
        /// Gets or sets the border width.
        /// </summary>
        public ThemeIntRef BorderWidth
        {
            get
            {
                if (_answers.Count > 0) { return _answers[0].BorderWidth; }
                return new ThemeIntRef();
            }
            set
            {
                foreach (MultipleChoiceAnswer answer in _answers) { answer.BorderWidth = value; }
                PendLayout();
            }
        }
        /// <summary>
        /// Gets or sets the border style.
        /// </summary>
        public ThemeEnumRef<ThemeLineStyle> BorderStyle
        {
            get
            {
                if (_answers.Count > 0) { return _answers[0].BorderStyle; }
                return new ThemeEnumRef<ThemeLineStyle>();
            }
            set
            {
                foreach (MultipleChoiceAnswer answer in _answers) { answer.BorderStyle = value; }
            }
        }
        
        /// <summary>
        /// Gets or sets whether the atom is selectable.
        /// </summary>
        public override bool Selectable
        {
            get { return HasCapability(Capability.Selectable); }
            // The capability is mirrored onto every current child; only turning it off calls
            // NotifyScanChange.
            set
            {
                if (value)
                {
                    AddCapabilities(Capability.Selectable);
                    foreach (Atom child in Children)
                    {
                        child.AddCapabilities(Capability.Selectable);
                    }
                }
                else
                {
                    RemoveCapabilities(Capability.Selectable);
                    foreach (Atom child in Children)
                    {
                        child.RemoveCapabilities(Capability.Selectable);
                    }
                    NotifyScanChange();
                }
            }
        }

        public override string XmlNode_ObjectProp { get { return XmlNode_Object; } }
        public override string FriendlyObjectName { get { return "Multiple Choice Question"; } }
        /// <summary>
        /// Adds Selected to the events the base class supports, and it is also the default event.
        /// </summary>
        public override ScriptEventType SupportedEventTypes { get { return base.SupportedEventTypes | ScriptEventType.Selected; } }
        public override ScriptEventType DefaultEventType { get { return ScriptEventType.Selected; } }

        public override FontDescr PropertyFont { get { return new FontDescr(Font); } set { Font = value.GetFont(); } }
        /// <summary>
        /// Every argument is ignored and the plain question text is returned, without markup.
        /// </summary>
        public override string GetText(GetTextType type, bool includeFormatting, bool includeCode, bool includeSpeech)
        {
            return QuestionText;
        }
        /// <summary>
        /// The flags are ignored; the text goes through QuestionText, which creates the label if
        /// needed.
        /// </summary>
        public override void SetText(String text, bool isUserText, SymbolateType symbolateType)
        {
            QuestionText = text;
        }
        public override Color PropertyTextColor { get { return TextColor; } set { TextColor = value; } }
        public override Color PropertyTextBackgroundColor { get { return TextBackgroundColor; } set { TextBackgroundColor = value; } }
        /// <summary>
        /// Guards against a null answer collection as well as an empty one, returning an empty
        /// reference in both cases.
        /// </summary>
        public override ThemeSubClassIdRef SubClassId
        {
            get
            {
                if (_answers == null) { return new ThemeSubClassIdRef(); }
                if (_answers.Count > 0) { return _answers[0].SubClassId; }
                return new ThemeSubClassIdRef();
            }
            set
            {
                foreach (MultipleChoiceAnswer answer in _answers) { answer.SubClassId = value; }
                PendLayout();
            }
        }
        public override ThemeEnumRef<ShapeType> PropertyShape { get { return Shape; } set { Shape = value; } }
        public override HorizontalJust PropertyHorzJust { get { return HorzJust; } set { HorzJust = value; } }
        public override VerticalJust PropertyVertJust { get { return VertJust; } set { VertJust = value; } }
        #endregion

        #region Overrides

        /// <summary>
        /// Recomputes every rectangle before repainting.
        /// </summary>
        protected override void OnUpdateLayout() 
        {
            LayoutQuestion();
            Invalidate();
        }

        /// <summary>
        /// Outside design mode selection leaves _drawDivider unchanged.
        /// </summary>
        public override bool Selected
        {
            get
            {
                return base.Selected;
            }
            set
            {
                base.Selected = value;

                //The divider is only shown while selected in design mode.
                if (Mode == ApplicationMode.Design) { _drawDivider = value; }
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Determines whether at least one correct answer is checked
        /// and no incorrect answer is checked.
        /// </summary>
        /// <returns></returns>
        public bool IsCorrect()
        {
            // Returns false as soon as any incorrect answer is checked; otherwise true only if at
            // least one correct answer is checked, so an empty list or nothing checked gives
            // false.
            bool hasCorrectAnswers = false;
            foreach (MultipleChoiceAnswer answer in _answers)
            {
                if (answer.Correct)
                {
                    hasCorrectAnswers |= answer.Checked;
                }
                else
                {
                    if (answer.Checked) { return false; }
                }
            }
            return hasCorrectAnswers;
        }
        /// <summary>
        /// Determines whether or not all correct answers are
        /// checked, and no others are.
        /// </summary>
        /// <returns></returns>
        public bool IsCompletelyCorrect()
        {
            // Adds the condition that every correct answer is checked; with correct answers A and
            // B and only A checked, IsCorrect is true but this returns false.
            if (!IsCorrect()) { return false; }

            bool correct = true;
            foreach (MultipleChoiceAnswer answer in CorrectAnswers)
            {
                correct &= answer.Checked;
            }

            return correct;
        }
        /// <summary>
        /// Adds an answer.
        /// </summary>
        /// <param name="answerText">The answer string.</param>
        public int AddAnswer(string answerText)
        {
            return AddAnswer(answerText, false);
        }
        /// <summary>
        /// Adds an answer.
        /// </summary>
        /// <param name="answerText">The answer string.</param>
        /// <param name="correct">Whether the answer is correct.</param>
        public int AddAnswer(string answerText, bool correct)
        {
            // New answers are frameless; the index is taken in _answers before OnAnswersChanged
            // rebuilds the children, style and layout.
            MultipleChoiceAnswer answer = _answers.Add(answerText, correct);
            answer.ShowFrame = false;
            int idx = _answers.IndexOf(answer);
            OnAnswersChanged();
            return idx;
        }
        /// <summary>
        /// Sets the answer at the specified index correct.
        /// </summary>
        /// <param name="idx">The answer's index.</param>
        public void SetCorrect(int idx)
        {
            SetCorrect(idx, true);
        }
        /// <summary>
        /// Sets the answer at the specified index correct or not.
        /// </summary>
        /// <param name="idx">The answer's index.</param>
        /// <param name="value">Whether the answer is correct or not.</param>
        public void SetCorrect(int idx, bool value)
        {
            // The index refers to _answers, not the randomized Answers view.
            _answers[idx].Correct = value;
            // The count of correct answers decides between radio buttons and checkboxes, so it is
            // re-evaluated on each change.
            SetAnswerStyle();
            PendLayout();
        }
        /// <summary>
        /// Removes an answer.
        /// </summary>
        /// <param name="idx">The answer index to remove.</param>
        public void RemoveAnswer(int idx)
        {
            // idx is looked up in _answers; OnAnswersChanged then rebuilds the answer children so
            // the removed answer leaves Children too.
            _answers.Remove(_answers[idx]);
            OnAnswersChanged();
        }
        
        /// <summary>
        /// Loads data from the specified XML document node.
        /// </summary>
        /// <param name="node">The XML document node to load from.</param>
        /// <param name="bDisplay">Whether to instantiate children that discretionary.</param>
        /// <returns>False if the document is invalid or incomplete.</returns>
        public override bool Load(XPathNavigator node, bool bDisplay)
        {
            // The version attribute is read but has no effect on loading.
            node.GetAttribute("version", string.Empty);

            // Each child element is matched by name, case-insensitively; unknown names are
            // skipped, and most settings carry their text in the value attribute.
            XPathNodeIterator iter = node.SelectChildren(XPathNodeType.Element);

            while (iter.MoveNext())
            {
                XPathNavigator childNode = iter.Current;
                string name = childNode.Name;

                string valueString = childNode.GetAttribute(XmlAttr_Value, string.Empty);

                if (name.Equals(XmlNode_CorrectIdx, StringComparison.OrdinalIgnoreCase))
                {
                    _oldCorrectIdxString = valueString;
                } //for backward compatability
                else if (name.Equals(XmlNode_Randomize, StringComparison.OrdinalIgnoreCase))
                {
                    // XmlConvert.ToBoolean throws FormatException for text other than true, false,
                    // 1 or 0, which aborts the load.
                    _randomizePositions = XmlConvert.ToBoolean(valueString);
                }
                else if (name.Equals(XmlNode_Layout, StringComparison.OrdinalIgnoreCase))
                {
                    _layout = (MultipleChoiceLayout)TextConverter.Enum(typeof(MultipleChoiceLayout), valueString, MultipleChoiceLayout.QuestionLeftOfAnswers);
                }
                else if (name.Equals(XmlNode_Orientation, StringComparison.OrdinalIgnoreCase))
                {
                    _orientation = (Orientation)TextConverter.Enum(typeof(Orientation), valueString, Orientation.Vertical);
                }
                else if (name.Equals(XmlNode_NumVisible, StringComparison.OrdinalIgnoreCase))
                {
                    // Written straight into the field without SetVisibility, which is left to
                    // later callers.
                    _numVisible = TextConverter.Int(valueString, 0);
                }
                else if (name.Equals(XmlNode_AnswerImageSize, StringComparison.OrdinalIgnoreCase))
                {
                    _answerImageSize = TextConverter.Int(valueString, 0);
                }
                else if (name.Equals(Divider.XmlNode_Object, StringComparison.OrdinalIgnoreCase))
                {
                    _divider.Load(childNode);
                }
                else if (name.Equals(XmlNode_Selectable, StringComparison.OrdinalIgnoreCase))
                {
                    // Uses the property, so the capability is also pushed to whatever children
                    // exist at this point.
                    Selectable = XmlConvert.ToBoolean(valueString);
                }
                else if (name.Equals(base.XmlNode_ObjectProp, StringComparison.OrdinalIgnoreCase))
                {
                    // The base atom's own element is loaded through the base class.
                    base.Load(childNode, bDisplay);
                }
            }

            // After all elements are read, _answers and the question are rebuilt from Children,
            // which also converts old Checkbox children using the correctIdx string read above.
            SetChildren(SetChildrenOp.GetAnswers);
            LayoutQuestion();

            // Always reports success; malformed values either fall back through TextConverter or
            // throw.
            return true;
        }
        /// <summary>
        /// Save the question to xml.
        /// </summary>
        /// <param name="writer">The XmlWriter to write the question to.</param>
        public override void Save(XmlWriter writer)
        {
            // Element order here need not match Load, since Load matches by name; correctIdx is
            // never written.
            writer.WriteStartElement(XmlNode_Object);
            writer.WriteAttributeString("version", XmlVersion);
            writer.WriteAttributeString(XmlNode_Name, _name);

            WriteXmlValue(writer, XmlNode_Randomize, XmlConvert.ToString(_randomizePositions));
            WriteXmlValue(writer, XmlNode_Layout, _layout.ToString());
            WriteXmlValue(writer, XmlNode_Orientation, _orientation.ToString());
            WriteXmlValue(writer, XmlNode_NumVisible, _numVisible.ToString());
            WriteXmlValue(writer, XmlNode_AnswerImageSize, _answerImageSize.ToString());
            // Written through the property, i.e. from the current capability flag.
            WriteXmlValue(writer, XmlNode_Selectable, XmlConvert.ToString(Selectable));
            _divider.Save(writer);

            // Base data is nested inside this element, where Load looks for it under
            // base.XmlNode_ObjectProp.
            base.Save(writer);

            writer.WriteEndElement();
        }
        /// <summary>
        /// Called when the transform changes.
        /// </summary>
        /// <param name="type">The transform change type.</param>
        public override void OnTransformChanged(AtomTransformType type)
        {
            base.OnTransformChanged(type);
            // Only size changes need a new layout; other transform changes such as moves do not.
            if ((type & AtomTransformType.Size) != 0) { PendLayout(); }
        }
        /// <summary>
        /// Called to handle drawing.
        /// </summary>
        /// <param name="dc">The DC to use for drawing.</param>
        protected override void OnDraw(AtomDC dc)
        {
            // The question and answers are children and are not drawn here; only the divider is,
            // and only while _drawDivider is set.
            if (_drawDivider) { _divider.Draw(); }
        }
        /// <summary>
        /// Sets the file activity state which determines if this atom can containt pending changes.
        /// </summary>
        /// <param name="bActivate">True for active or false to clear all active status.</param>
        public override void OnActivate(bool bActivate)
        {
            // Shuffles each time the atom is activated outside design mode, then lays out at once
            // so the new order is shown before the base activation runs.
            if (bActivate && Mode != ApplicationMode.Design && _randomizePositions)
            {
                _answers.Randomize();
                LayoutQuestion();
            }
            base.OnActivate(bActivate);
        }

        protected override void OnAddChild(Atom newChild)
        {
            // Every child added, question or answer, loses Editable.
            newChild.RemoveCapabilities(Capability.Editable);
        }
        public override void AfterResize()
        {
            // The divider is clamped to the new client area before the layout uses it.
            CheckDividerBounds();
            ResetLiveImages();
            LayoutQuestion();
            base.AfterResize();
        }


        // Called to provide atoms the opportunity to assign up a cursor
        public override void ClientCursor(Point p, bool bInDesignMode, ref Cursor cursor, ref bool bInEditableArea)
        {
            // In design mode only the divider takes the cursor: a split cursor over it or while
            // dragging, otherwise the area is reported as not editable and the cursor is left
            // alone.
            if (bInDesignMode)
            {
                if (_dividerPressed || (!_editStarted && _divider.Contains(p)))
                {
                    bInEditableArea = true;
                    // Above and below layouts use a horizontal divider that moves vertically,
                    // hence HSplit; side-by-side layouts use VSplit.
                    if (_layout == MultipleChoiceLayout.QuestionAboveAnswers || _layout == MultipleChoiceLayout.QuestionBelowAnswers)
                    {
                        cursor = Cursors.HSplit;
                    }
                    else
                    {
                        cursor = Cursors.VSplit;
                    }
                }
                else
                {
                    bInEditableArea = false;
                }
            }
            else
            {
                base.ClientCursor(p, bInDesignMode, ref cursor, ref bInEditableArea);
            }
        }

        //  AtomOpen overrides
        public override Capability FilterChildCapsForScripting(Atom childAtom, Capability eCapabilities) 
        {
            // Returns every hit-test flag regardless of the child or the requested capabilities.
            return Capability.HitTestAllFlags;
        }

        public override Atom EditInPlace(EditInPlaceCmd eCmd, Point p)
        {
            // Finishing an edit lays out once more and clears both drag flags.
            if (eCmd == EditInPlaceCmd.Finish)
            {
                LayoutQuestion();
                _dividerPressed = false;
                _editStarted = false;
                return null;
            }

            // A press on the divider starts a drag and returns this atom as the one being edited;
            // any other point declines the edit.
            if (_divider.Contains(p))
            {
                _editStarted = true;
                _dividerPressed = true;
                return this;
            }
            else
            {
                return null;
            }
        }
        public override void OnMouseMove(MouseEventArgs e)
        {
            // While dragging, the divider follows the mouse Y for above/below layouts and X for
            // left/right layouts, is clamped to the client area, and a layout is requested each
            // move.
            if (_dividerPressed)
            {
                if (_layout == MultipleChoiceLayout.QuestionAboveAnswers || _layout == MultipleChoiceLayout.QuestionBelowAnswers)
                {
                    _divider.Location = e.Y;
                }
                else
                {
                    _divider.Location = e.X;
                }

                CheckDividerBounds();
                PendLayout();
            }
            else
            {
                base.OnMouseMove(e);
            }
        }
        public override void OnMouseUp(MouseEventArgs e)
        {
            if (_dividerPressed)
            {
                // Ending a drag refreshes answer images; _editStarted stays set until EditInPlace
                // receives Finish.
                _dividerPressed = false;
                ResetLiveImages();
            }
            else
            {
                base.OnMouseUp(e);
            }
        }
        protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
        {
            // A source of any other type is ignored entirely, including the base copy.
            MultipleChoiceQuestion mcQuestion = sourceAtom as MultipleChoiceQuestion;
            if (mcQuestion == null) { return; }

            base.CopyOrClone(sourceAtom, isCopy, fullCopy);

            // Settings are copied field by field, bypassing the setters and their side effects.
            _layout = mcQuestion._layout;
            _orientation = mcQuestion._orientation;
            _randomizePositions = mcQuestion._randomizePositions;
            _answerImageSize = mcQuestion._answerImageSize;
            _numVisible = mcQuestion._numVisible;

            // Divider geometry is copied so the question and answer split matches the source.
            _divider.Thickness = mcQuestion._divider.Thickness;
            _divider.Orientation = mcQuestion._divider.Orientation;
            _divider.Location = mcQuestion._divider.Location;
            _drawDivider = mcQuestion._drawDivider;

            // Answers are rebuilt from Children, then visibility and layout are reapplied to them.
            SetChildren(SetChildrenOp.GetAnswers);
            SetVisibility();
            PendLayout();
        }

        #endregion

        #region Helpers

        private void OnAnswersChanged()
        {
            // Order matters: children are synced first so style and layout act on the answer atoms
            // that are actually children.
            SetChildren(SetChildrenOp.AddAnswers);
            SetAnswerStyle();
            LayoutQuestion();
        }

        private void ResetLiveImages()
        {
            foreach (MultipleChoiceAnswer answer in _answers)
            {
                // Drops each answer's cached image so it is rendered again; the false argument is
                // passed through unchanged.
                answer.ResetLiveImage(false);
            }
        }

        private int QuestionAnswerSpacing
        {
            get
            {
                // Half the font height capped at _maxSpacing, e.g. a 16-pixel font gives 8 and a
                // 50-pixel font gives 20.
                int spacing = Font.Height / 2;
                if (spacing > _maxSpacing) { spacing = _maxSpacing; }
                return spacing;
            }
        }
        private Size GetMaxAnswerExtent(Rectangle rAvailable, MultipleChoiceAnswerCollection visibleAnswers)
        {
            // Starts at -1 so the first measured answer sets both sizes.
            Size extent = new Size(-1, -1);

            // Label-only answers are not measured: each gets the full height and an equal share of
            // the width, e.g. 300 pixels over 4 answers gives 75.
            if (AnswerLayout == SmartSymLayout.LabelOnlyCenter)
            {
                extent.Height = rAvailable.Height;
                extent.Width = rAvailable.Width / visibleAnswers.Count;
            }
            else
            {
                foreach (MultipleChoiceAnswer answer in visibleAnswers)
                {
                    // Each answer is given the full area as its box before measuring, so its
                    // extent is computed without a narrower limit; SetAnswersRects replaces these
                    // boxes afterwards.
                    answer.CheckSize = _answerImageSize;
                    answer.BoundingBox = rAvailable;

                    Rectangle rExtent = answer.GetContentExtents();

                    if (rExtent.Width > extent.Width) { extent.Width = rExtent.Width; }
                    if (rExtent.Height > extent.Height) { extent.Height = rExtent.Height; }
                }
            }

            return extent;
        }
        private Rectangle SetAnswersRects(Rectangle rAvailable, MultipleChoiceAnswerCollection visibleAnswers)
        {
            // Returning early also keeps GetMaxAnswerExtent from dividing by a zero count.
            if (visibleAnswers.Count == 0) { return rAvailable; } //don't layout if there's nothing to layout

            //step 1: get size of biggest answer
            Size maxAnswerSize = GetMaxAnswerExtent(rAvailable, visibleAnswers);

            //step 2: figure out how much space is needed for all the answers (choices)
            Size answersSize = Size.Empty;
            int margin = QuestionAnswerSpacing;
            // Gaps appear only between answers, so n answers have n - 1 margins.
            int totalMarginSize = (visibleAnswers.Count - 1) * margin;

            if (_orientation == Orientation.Horizontal)
            {
                answersSize.Width = visibleAnswers.Count * maxAnswerSize.Width;
                answersSize.Height = maxAnswerSize.Height;
                // Row too wide: the widths are shrunk to fit. Example: 3 answers of width 100,
                // margin 8, area 280 wide; 300 + 16 > 280, so the row becomes 264 and each answer
                // 88.
                if (answersSize.Width + totalMarginSize > rAvailable.Width) //compensate for too small space
                {
                    answersSize.Width = rAvailable.Width - totalMarginSize;
                    maxAnswerSize.Width = answersSize.Width / visibleAnswers.Count;
                }
            }
            else
            {
                answersSize.Width = maxAnswerSize.Width;
                answersSize.Height = visibleAnswers.Count * maxAnswerSize.Height;
                // Same fitting rule for a column, applied to heights.
                if (answersSize.Height + totalMarginSize > rAvailable.Height) //compensate for too small space
                {
                    answersSize.Height = rAvailable.Height - totalMarginSize;
                    maxAnswerSize.Height = answersSize.Height / visibleAnswers.Count;
                }
            }

            //step 3: figure out how much space to give question
            if (_orientation == Orientation.Horizontal)
            {
                // The block size including margins and the question's justification go to
                // Common.AspectRect, whose result is the area the answers are laid out from.
                rAvailable = Common.AspectRect(answersSize.Width + totalMarginSize, answersSize.Height, rAvailable, HorzJust, VertJust, false);
            }
            else
            {
                rAvailable = Common.AspectRect(answersSize.Width, answersSize.Height + totalMarginSize, rAvailable, HorzJust, VertJust, false);
            }

            //step 4: use available space to layout answers
            int x = rAvailable.Left; int y = rAvailable.Top;
            // Every answer gets the same size, that of the largest (or shrunk) answer.
            int wid = maxAnswerSize.Width; int hgt = maxAnswerSize.Height;

            Rectangle rAllAnswers = Rectangle.Empty;
            bool first = true;

            // Answers are placed in visible order, each one a cell plus margin further along; the
            // union of all cells is returned as the answers rectangle.
            foreach (MultipleChoiceAnswer answer in visibleAnswers)
            {
                Rectangle rAnswer = new Rectangle(x, y, wid, hgt);
                answer.BoundingBox = rAnswer;

                if (first)
                {
                    rAllAnswers = rAnswer;
                    first = false;
                }
                else
                {
                    rAllAnswers = Rectangle.Union(rAllAnswers, rAnswer);
                }

                if (_orientation == Orientation.Horizontal)
                {
                    x += wid + margin; //incr x coordinate
                }
                else
                {
                    y += hgt + margin; //incr y coordinate
                }
            }

            return rAllAnswers;
        }

        private void CheckDividerBounds()
        {
            // The clamp uses ClientRect as it is, and only on the axis the divider moves along for
            // the current layout.
            Rectangle bounds = ClientRect;

            if (_layout == MultipleChoiceLayout.QuestionAboveAnswers || _layout == MultipleChoiceLayout.QuestionBelowAnswers)
            {
                if (_divider.Top < bounds.Top) { _divider.Top = bounds.Top; }
                if (_divider.Bottom > bounds.Bottom) { _divider.Bottom = bounds.Bottom; }
            }
            else
            {
                if (_divider.Left < bounds.Left) { _divider.Left = bounds.Left; }
                if (_divider.Right > bounds.Right) { _divider.Right = bounds.Right; }
            }
        }
        private void AdjustForDivider(ref int wid, ref int hgt)
        {
            // Only a positive Location overrides the measured question size; a negative one (not
            // yet placed) leaves the text extent alone.
            if (_divider.Location > 0)
            {
                // Half the spacing is taken off so the question ends just short of the divider.
                // Example: question above, divider top 60, spacing 8 gives a question height of
                // 56.
                int interval = QuestionAnswerSpacing / 2; //can't have full margin on each side

                // For the question below, the size is the distance from the divider's bottom plus
                // the interval to the client bottom, e.g. height 200 and divider bottom 140 gives
                // 56.
                if (_layout == MultipleChoiceLayout.QuestionAboveAnswers) { hgt = _divider.Top - interval; }
                else if (_layout == MultipleChoiceLayout.QuestionBelowAnswers) { hgt = ClientRect.Height - (_divider.Bottom + interval); }
                else if (_layout == MultipleChoiceLayout.QuestionLeftOfAnswers) { wid = _divider.Left - interval; }
                else { wid = ClientRect.Width - (_divider.Right + interval); }
            }
        }
        private void InitDivider(MultipleChoiceLayout oldLayout)
        {
            // When the layout is unchanged and the divider has a positive location it is kept;
            // LayoutQuestion calls this with the current layout only while Location is negative.
            if (oldLayout == _layout && (_divider.Location > 0)) { return; } //don't reset if the user set a value

            int interval = QuestionAnswerSpacing / 2; //can't have full margin on each side

            Rectangle clientRect = ClientRect;

            // First placement sits just past the question rectangle, or past the answers when the
            // question comes after them, using rectangles from the latest layout.
            if (_divider.Location < 0) //if location is -1, it is initial divider placement
            {
                if (_layout == MultipleChoiceLayout.QuestionAboveAnswers)
                {
                    _divider.Orientation = Orientation.Horizontal;
                    _divider.Location = _questionRect.Bottom + interval;
                }
                else if (_layout == MultipleChoiceLayout.QuestionBelowAnswers)
                {
                    _divider.Orientation = Orientation.Horizontal;
                    _divider.Location = _answersRect.Bottom + interval;
                }
                else if (_layout == MultipleChoiceLayout.QuestionLeftOfAnswers)
                {
                    _divider.Orientation = Orientation.Vertical;
                    _divider.Location = _questionRect.Right + interval;
                }
                else
                {
                    _divider.Orientation = Orientation.Vertical;
                    _divider.Location = _answersRect.Right + interval;
                }
                return;
            }

            // On a layout switch the position is mirrored or kept so the divider stays the same
            // distance from the question. Example: above to below with bottom 200 and location 60
            // moves it to 140.
            if (oldLayout == MultipleChoiceLayout.QuestionAboveAnswers)
            {
                if (_layout == MultipleChoiceLayout.QuestionBelowAnswers)
                {
                    _divider.Orientation = Orientation.Horizontal;
                    _divider.Location = clientRect.Bottom - _divider.Location;
                }
                else if (_layout == MultipleChoiceLayout.QuestionLeftOfAnswers)
                {
                    _divider.Orientation = Orientation.Vertical;
                    //no change in values
                }
                else if (_layout == MultipleChoiceLayout.QuestionRightOfAnswers)
                {
                    _divider.Orientation = Orientation.Vertical;
                    _divider.Location = clientRect.Right - _divider.Location;
                }
            }
            else if (oldLayout == MultipleChoiceLayout.QuestionBelowAnswers)
            {
                if (_layout == MultipleChoiceLayout.QuestionAboveAnswers)
                {
                    _divider.Orientation = Orientation.Horizontal;
                    _divider.Location = clientRect.Bottom - _divider.Location;
                }
                else if (_layout == MultipleChoiceLayout.QuestionLeftOfAnswers)
                {
                    _divider.Orientation = Orientation.Vertical;
                    _divider.Location = clientRect.Bottom - _divider.Location;
                }
                else if (_layout == MultipleChoiceLayout.QuestionRightOfAnswers)
                {
                    _divider.Orientation = Orientation.Vertical;
                    // The question's distance from the bottom becomes its distance from the right:
                    // bottom 200, location 140, right 300 gives 240.
                    _divider.Location = clientRect.Right - (clientRect.Bottom - _divider.Location);
                }
            }
            else if (oldLayout == MultipleChoiceLayout.QuestionLeftOfAnswers)
            {
                if (_layout == MultipleChoiceLayout.QuestionRightOfAnswers)
                {
                    _divider.Orientation = Orientation.Vertical;
                    _divider.Location = clientRect.Right - _divider.Location;
                }
                else if (_layout == MultipleChoiceLayout.QuestionAboveAnswers)
                {
                    _divider.Orientation = Orientation.Horizontal;
                    //no change in location
                }
                else if (_layout == MultipleChoiceLayout.QuestionBelowAnswers)
                {
                    _divider.Orientation = Orientation.Horizontal;
                    _divider.Location = clientRect.Bottom - _divider.Location;
                }
            }
            else
            {
                if (_layout == MultipleChoiceLayout.QuestionLeftOfAnswers)
                {
                    _divider.Orientation = Orientation.Vertical;
                    _divider.Location = clientRect.Right - _divider.Location;
                }
                else if (_layout == MultipleChoiceLayout.QuestionAboveAnswers)
                {
                    _divider.Orientation = Orientation.Horizontal;
                    _divider.Location = clientRect.Right - _divider.Location;
                }
                else if (_layout == MultipleChoiceLayout.QuestionBelowAnswers)
                {
                    _divider.Orientation = Orientation.Horizontal;
                    _divider.Location = clientRect.Bottom - (clientRect.Right - _divider.Location);
                }
            }

            // Whatever the mapping gives is clamped into the client area.
            CheckDividerBounds();
        }
        private void LayoutQuestion()
        {
            // No layout happens without a size or a question label, so answers keep their previous
            // boxes.
            if (_boundingBox.IsEmpty) { return; }
            if (_question == null) { return; }

            Rectangle clientRect = ClientRect;
            // Layout works in the atom's own coordinates, with the client origin at 0,0.
            clientRect.X = clientRect.Y = 0;

            MultipleChoiceAnswerCollection visibleAnswers = VisibleAnswers;

            // The label spans the whole client area while its text extent is measured.
            _question.BoundingBox = clientRect;

            int margin = QuestionAnswerSpacing;
            int questionWidth = 0, questionHeight = 0;

            //step 1 -- figure out how much space the question takes            
            float lineWidth = 0, lineHeight = 0;
            _question.GetTextExtent(out lineWidth, out lineHeight);
            // Rounded to the nearest pixel, e.g. 12.5 becomes 13.
            questionWidth = (int)(lineWidth + 0.5f); questionHeight = (int)(lineHeight + 0.5f);

            // The divider must fit inside the gap between question and answers, e.g. spacing 8
            // allows at most 6.
            if (_divider.Thickness > (QuestionAnswerSpacing - 2)) { _divider.Thickness = (QuestionAnswerSpacing - 2); }
            AdjustForDivider(ref questionWidth, ref questionHeight);

            switch (_layout)
            {
                case MultipleChoiceLayout.QuestionAboveAnswers:
                    // The question takes its height across the full width and the answers get the
                    // rest, less one margin: client 300x200 with a question 40 high gives answers
                    // at y 48, 152 high.
                    _questionRect = new Rectangle(clientRect.X, clientRect.Y, clientRect.Width, questionHeight);
                    Rectangle answersAreaA = new Rectangle(clientRect.X, clientRect.Y + questionHeight, clientRect.Width, clientRect.Height - questionHeight);
                    answersAreaA.Y += margin; answersAreaA.Height -= margin;
                    _answersRect = SetAnswersRects(answersAreaA, visibleAnswers);
                    _question.BoundingBox = _questionRect;
                    break;
                case MultipleChoiceLayout.QuestionBelowAnswers:
                    _questionRect = new Rectangle(clientRect.Left, clientRect.Bottom - questionHeight, clientRect.Width, questionHeight);
                    Rectangle answersAreaB = new Rectangle(clientRect.Left, clientRect.Top, clientRect.Width, clientRect.Height - questionHeight);
                    answersAreaB.Height -= margin;
                    _answersRect = SetAnswersRects(answersAreaB, visibleAnswers);
                    _question.BoundingBox = _questionRect;
                    break;
                case MultipleChoiceLayout.QuestionLeftOfAnswers:
                    // Side-by-side layouts split by width instead, with the margin taken from the
                    // answers' side next to the question.
                    _questionRect = new Rectangle(clientRect.Left, clientRect.Top, questionWidth, clientRect.Height);
                    Rectangle answersAreaC = new Rectangle(_questionRect.Right, clientRect.Top, clientRect.Width - questionWidth, clientRect.Height);
                    answersAreaC.X += margin;
                    answersAreaC.Width -= margin;
                    _answersRect = SetAnswersRects(answersAreaC, visibleAnswers);
                    _question.BoundingBox = _questionRect;
                    break;
                case MultipleChoiceLayout.QuestionRightOfAnswers:
                    _questionRect = new Rectangle(clientRect.Right - questionWidth, clientRect.Top, questionWidth, clientRect.Height);
                    Rectangle answersAreaD = new Rectangle(clientRect.Left, clientRect.Top, clientRect.Width - questionWidth, clientRect.Height);
                    answersAreaD.Width -= margin;
                    _answersRect = SetAnswersRects(answersAreaD, visibleAnswers);
                    _question.BoundingBox = _questionRect;
                    break;
            }

            // Runs after the rectangles are set because the first divider placement is measured
            // from them.
            if (_divider.Location < 0) { InitDivider(_layout); }
        }

        /// <summary>
        /// Sets the child references for the MultipleChoiceQuestion.
        /// </summary>
        /// <param name="op">The child set operation.</param>
        private void SetChildren(SetChildrenOp op)
        {
            // Re-entry would happen through child add and remove calls made below, so nested calls
            // return immediately.
            if (_inSetChildren) { return; }
            _inSetChildren = true;

            if (op == SetChildrenOp.GetAnswers)
            {
                // Only GetAnswers clears the collection; AddAnswers keeps it as the source for the
                // children.
                _answers.Clear();
            }

            List<MultipleChoiceAnswer> convertAnswers = new List<MultipleChoiceAnswer>();

            ReadOnlyCollection<Atom> children = Children;

            bool bHasQuestion = false;
            bool bHasAnswers = false;
            bool bHasOldAnswers = false;
            int checkboxCount = 0;

            foreach (Atom atom in children)
            {
                // Any Label child becomes the question; with several, the last one found wins.
                Label question = atom as Label;

                if (question != null) //question
                {
                    _question = question;
                    bHasQuestion = true;
                }
                else if (atom is MultipleChoiceAnswer ) //answer
                {
                    MultipleChoiceAnswer answer = atom as MultipleChoiceAnswer;
                    if (answer != null)
                    {
                        // In AddAnswers mode existing answer children are not collected, so
                        // bHasAnswers stays false and they are all replaced below.
                        if (op != SetChildrenOp.AddAnswers)//If we're adding them, and they are already in there, bad stuff happens
                        {
                            bHasAnswers = true;
                            _answers.Add(answer);
                        }
                    }
                }
                else if (atom is Checkbox ) //need to convert
                {
                    Checkbox checkbox = atom as Checkbox;
                    if (checkbox != null)
                    {
                        bHasOldAnswers = true; //old style contains checkboxes not MultipleChoiceAnswers
                        // Old checkboxes are numbered in child order, and that number is looked up
                        // in the stored correctIdx list to set Correct on the converted answer.
                        bool correct = IsCorrect(checkboxCount++, _oldCorrectIdxString);

                        MultipleChoiceAnswer answer = new MultipleChoiceAnswer(checkbox.MainWindow);
                        answer.Copy(checkbox);
                        answer.Correct = correct;
                        convertAnswers.Add(answer);
                    }
                }                
            }
            if (!(bHasQuestion))
            {
                // A question label that is not yet a child, e.g. one just made by QuestionText, is
                // attached here.
                if (_question != null) { AddChild(_question); }
            }
            if (!(bHasAnswers))
            {
                // Every child except the question is removed before re-adding, so AddAnswers
                // leaves exactly the current _answers as children and conversion drops the old
                // checkboxes.
                if (op == SetChildrenOp.AddAnswers || bHasOldAnswers)
                {
                    RemoveChildrenExcept(_question, false, false); //delete random answers in Children
                }
                if (bHasOldAnswers) //add from the converted answers
                {
                    for (int a = 0; a < convertAnswers.Count; a++)
                    {
                        AddChild(convertAnswers[a]);
                    }
                }
                else //add from the current answers
                {
                    // In GetAnswers mode with no answer children this adds nothing, since _answers
                    // was just cleared.
                    for (int a = 0; a < _answers.Count; a++)
                    {
                        AddChild(_answers[a]);
                    }
                }
            }

            _answers.TagVisibility();

            // The guard is released before the recursive call so the second pass can read the
            // converted answers back from Children.
            _inSetChildren = false;
            if (bHasOldAnswers)
            {
                SetChildren(SetChildrenOp.GetAnswers); //very important
                // Marks the page dirty so the converted form gets saved.
                if (PageOf() != null) { PageOf().IsDirty = true; } //force re-save if the tab has already been created and saved
            }

            // Fills in the unset visible count with the full count, meaning all answers are shown.
            if (_numVisible == -1) { _numVisible = _answers.Count; }
        }
        /// <summary>
        /// Sets the visibility based on NumVisible.
        /// </summary>
        /// NOTE: Load the Answers before this
        private void SetVisibility()
        {
            //make them all visible first

            foreach (MultipleChoiceAnswer answer in _answers) { answer.Hidden = false; }

            //check NumVisible
            if (_numVisible > _answers.Count) { _numVisible = _answers.Count; }

            // With all answers shown there is nothing to hide; the unhide pass above has already
            // run.
            if (_numVisible == _answers.Count) { return; }

            //during editing the correct answers are all set hidden,
            //but they should never be because at least one is always visible
            MultipleChoiceAnswerCollection correctAnswers = CorrectAnswers;
            // Correct answers are never hidden, so the visible count is raised to their number
            // when it is lower.
            if (_numVisible < correctAnswers.Count) { _numVisible = correctAnswers.Count; }

            //start hiding question with the highest indices
            int numToHide = _answers.Count - _numVisible;

            MultipleChoiceAnswerCollection incorrect = IncorrectAnswers;
            // Incorrect answers are hidden from the highest index down. Example: 5 answers,
            // correct at 0 and 3, 3 visible: two to hide, so answers 4 and 2 are hidden.
            for (int a = incorrect.Count - 1; numToHide > 0 && a >= 0; numToHide--, a--)
            {
                incorrect[a].Hidden = true;
            }
        }
        private void SetAnswerStyle()
        {
            // More than one correct answer allows multiple checks; zero or one uses radio buttons.
            if (CorrectAnswers.Count > 1)
            {
                foreach (MultipleChoiceAnswer answer in _answers) { answer.CheckboxType = CheckboxType.CheckBox; }
            }
            else
            {
                foreach (MultipleChoiceAnswer answer in _answers) { answer.CheckboxType = CheckboxType.RadioButton; }
            }
        }
        /// <summary>
        /// Determines whether or not the value of the current index is located in the correct indices list.
        /// </summary>
        /// <param name="idx">The element of the list used ONLY for indexing into the current questions.</param>
        /// <param name="indices">The list of indices.</param>
        /// <returns>Whether or not the specified index is in the list of indices.</returns>
        private bool IsCorrect(int idx, string indices)
        {
            // Each comma-separated entry is converted with TextConverter.Int and compared with
            // idx, e.g. "0,2" makes indices 0 and 2 correct and 1 incorrect.
            string[] indexStrings = indices.Split(',');
            if (indexStrings.Length == 0) { return false; }

            foreach (string str in indexStrings)
            {
                if (TextConverter.Int(str, 0) == idx) { return true; }
            }

            return false;
        }
        #endregion

        #region Properties for Scanning

        private static Random _rand = new Random();

        public override System.Collections.IEnumerator GetPropertyEnumerator()
        {
            // Entries pair a property name with a PropertyId and are yielded in this order: answer
            // styling first, then general atom settings, then question-specific settings.
            yield return new PropertyPaneProperty("SubClassId", PropertyId.ButtonStyle);
            yield return new PropertyPaneProperty("Shape", PropertyId.ButtonStyleShape);
            yield return new PropertyPaneProperty("BgColor", PropertyId.ButtonStyleBgColor);
            yield return new PropertyPaneProperty("BgGradient", PropertyId.ButtonStyleBgGradient);
            yield return new PropertyPaneProperty("BgGradientColor", PropertyId.ButtonStyleBgGradientColor);
            yield return new PropertyPaneProperty("BorderColor", PropertyId.ButtonStyleBorderColor);
            yield return new PropertyPaneProperty("BorderWidth", PropertyId.ButtonStyleBorderWidth);
            yield return new PropertyPaneProperty("BorderStyle", PropertyId.ButtonStyleBorderStyle);
            yield return new PropertyPaneProperty("Hidden", PropertyId.Hidden);
            yield return new PropertyPaneProperty("Disabled", PropertyId.Disabled);
            yield return new PropertyPaneProperty("Selectable", PropertyId.Selectable);
            yield return new PropertyPaneProperty(XmlNode_Locked, PropertyId.Locked);
            yield return new PropertyPaneProperty("Name", PropertyId.Name);
            yield return new PropertyPaneProperty("Events", PropertyId.Events);
            yield return new PropertyPaneProperty("AudioCue", PropertyId.AudioCue);

            // The answer list is listed under PropertyId.Count.
            yield return new PropertyPaneProperty("Answers", PropertyId.Count);
            yield return new PropertyPaneProperty("AnswerLayout", PropertyId.CheckboxSymbolLayout);
            yield return new PropertyPaneProperty("Layout", PropertyId.MultichoiceQuestionLayout);
            yield return new PropertyPaneProperty("AnswerOrientation", PropertyId.MultichoiceQuestionAnswerOrientation);
            yield return new PropertyPaneProperty("AnswerImageSize", PropertyId.MultichoiceQuestionAnswerImageSize);
            yield return new PropertyPaneProperty("NumVisible", PropertyId.MultichoiceQuestionAnswersVisible);
            yield return new PropertyPaneProperty("RandomOrder", PropertyId.MultichoiceQuestionRandomOrder);
            yield return new PropertyPaneProperty("QuestionText", PropertyId.Text);
            yield return new PropertyPaneProperty("QuestionMarkup", PropertyId.TextMarkup);
            yield return new PropertyPaneProperty("HorzJust", PropertyId.HorzTextJust);
            yield return new PropertyPaneProperty("VertJust", PropertyId.VertTextJust);
            yield return new PropertyPaneProperty("Font", PropertyId.Font);
            yield return new PropertyPaneProperty("TextColor", PropertyId.TextColor);
            yield return new PropertyPaneProperty("TextBackgroundColor", PropertyId.TextBackgroundColor);
        }

        public override Theme.Class ClassType
        {
            // Themes treat this atom as a state control.
            get { return Theme.Class.StateControl; }
        }

        #endregion
    }
}
