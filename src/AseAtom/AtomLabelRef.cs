using System;
using System.Drawing;
using PelteMex.AseActionCommon;
using PelteMex.AseCore.Base;
using PelteMex.AseCore.Engine;
using PelteMex.LWData;
using PelteMex.Atom;
using PelteMex.AtlasCore;
using PelteMex.Core;

namespace PelteMex.AseAtom {
	// Refs to an atom object passed to an AtomContext, these methods will show
	// up in the drag and drop action editor.
	[ActionAttr(null, "this_DescriptionKey", ActionCategory.Label)]
	public class AtomLabelRef : AtomRef {
        public Label _label; 	// local typed copy of _atom;

		// Constructor from a generic atom, takes it over.
		public AtomLabelRef(Label label) : base(label) {
			_label = label;
		} // end constructor

		[ActionAttr(ActionFlags.LH, "NewLabel2_DescriptionKey")]
		public static AtomLabelRef NewLabel(
			AtomContext context,
			[ActionParam("NewLabel2_name_desc")]String name,
			[ActionParam("NewLabel2_text_desc")]String text
		) {
			return NewLabel(
				context,
				name,
				text,
				new AseRectangle(0, 0, 100, 25)
			);
		} // end NewLabel()

		[ActionAttr(ActionFlags.LH, "NewLabel3_DescriptionKey")]
		public static AtomLabelRef NewLabel(
			AtomContext context,
			[ActionParam("NewLabel3_name_desc")]String name,
			[ActionParam("NewLabel3_text_desc")]String text,
			[ActionParam("NewLabel3_rect_desc")]AseRectangle rect
		) {
			// A null text becomes an empty label; other text goes through the raw-text conversion.
			if (text == null) {
				text = "";
			} else {
				// Let's resolve any dynamextures to match NewRichText.
				text = TextContent.ConvertRawText(text);
			} // end if

			Label labelAtom =
				new Label(context.MainWindow,
							text,
							DefaultTextFormat(),
							HorizontalJust.Center,
							VerticalJust.Center,
							(Rectangle)rect);
			labelAtom.Name = name;
			AddAtomToCurrentPage(context, labelAtom);
			return new AtomLabelRef(labelAtom);
		} // end NewLabel()


		// Returns a default TextFormatting object that is used in NewLabel.
		private static TextFormatting DefaultTextFormat() {
			// The font size comes from the LabelFontSize setting, with 12 if it is not set.
			int labelFontSize = LWDataManager.Settings.GetInteger("LabelFontSize", 12);
			return new TextFormatting(
				new FontDescr("Arial", labelFontSize, FontStyle.Regular),
				System.Drawing.Color.Black, System.Drawing.Color.Transparent);
		} // end DefaultTextFormat()

		// Returns a new instance of this ref, only if you pass it an atom of the correct type.
		public static AtomLabelRef CreateFromAtom(Atom.Atom atom) {
			Label labelAtom = atom as Label;
			if (labelAtom == null) {
				return null;
			} // end if
			return new AtomLabelRef(labelAtom);
		} // end CreateFromAtom()

        /// <summary>
        /// Autogrow property
        /// </summary>
        /// <value>get/set AutogrowLabel </value>
		public AutogrowLabel Autogrow
		{
			[ActionAttr (null, "GetAutogrow_DescriptionKey")]
			[ActionParam (ActionParamType.ScreenObject, "GetAutogrow_object_desc")]
			get { return _label.AutoGrow ; }

			[ActionAttr (null, "SetAutogrow_DescriptionKey")]
			[ActionParam (ActionParamType.ScreenObject, "SetAutogrow_object_desc")]
			[param: ActionParam(ActionParamType.Enum, "SetAutogrow_value_desc")]
			set { _label.AutoGrow = value; }
		} // end Autogrow

        /// <summary>
        /// Symbolate property
        /// </summary>
        /// <value>get/set bool </value>
		public bool Symbolate
		{
			[ActionAttr (null, "GetSymbolate_DescriptionKey")]
			[ActionParam (ActionParamType.ScreenObject, "GetSymbolate_object_desc")]
			get { return _label.Symbolate ; }

			[ActionAttr (null, "SetSymbolate_DescriptionKey")]
			[ActionParam (ActionParamType.ScreenObject, "SetSymbolate_object_desc")]
			[param: ActionParam(ActionParamType.Bool, "SetSymbolate_value_desc")]
			set { 
				// Setting true turns symbol mode On and false Off; the getter reads the label's
				// Symbolate value instead.
				if (value.Equals(true)) {
					_label.SymbolMode = SymbolMode.On;
				} else {
					_label.SymbolMode = SymbolMode.Off;
				}
			} // end set
		} // end Symbolate


		[ActionAttr(true)]
		public override AtomSelectType SelectionType { 
			get { 
				return _label.SelectionType;
			} // end get 
			// The new selection type only shows once the label is invalidated and redrawn.
			set {  
				// Update label
				_label.SelectionType = value;
				
				// Tell atom to redraw; ScreenRefreshManager will queue the update
				_label.Invalidate();
			} // end set
		} // end SelectionType
	} // end class AtomLabelRef
} // end namespace
