using System;
using System.Collections.ObjectModel;
using System.Drawing;
using PelteMex.AseActionCommon;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Engine;
using PelteMex.Atom;

namespace PelteMex.AseAtom
{
	/// <summary>
	/// A screen object as scripts see it. Scripts name one by a string (its name on the page) or
	/// by a value an action gave; these actions work on any kind, the subclasses add those of
	/// one kind.
	/// </summary>
	[ActionAttr(null, "AtomRef_this_DescriptionKey", ActionCategory.ScreenObjects)]
	public class AtomRef : AseSizePosType
	{
		public Atom.Atom _atom;

		public AtomRef(Atom.Atom atom)
		{
			_atom = atom;
		}

		public override string ToString()
		{
			return _atom == null ? "" : _atom.Name ?? "";
		}

		#region Finding objects

		/// <summary>
		/// The object of that name (without regard to case) on the current page, or null.
		/// </summary>
		[ActionAttr(null, "GetScreenObject_DescriptionKey")]
		public static AtomRef GetScreenObject(AtomContext context, [ActionParam("GetScreenObject_name_desc")] string name)
		{
			if (string.IsNullOrEmpty(name) || context.MainWindow == null)
				return null;
			Page page = context.MainWindow.CurrentPage;
			return AtomContext.AtomWrapper(FindAtom(page, name));
		}

		private static Atom.Atom FindAtom(Atom.Atom atom, string name)
		{
			if (atom == null)
				return null;
			if (string.Equals(atom.Name, name, StringComparison.OrdinalIgnoreCase))
				return atom;
			AtomOpen open = atom as AtomOpen;
			if (open == null)
				return null;
			foreach (Atom.Atom child in open.Children)
			{
				Atom.Atom found = FindAtom(child, name);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// Puts an object a script made on the current page.
		/// </summary>
		protected static void AddAtomToCurrentPage(AtomContext context, Atom.Atom atom)
		{
			Page page = context.MainWindow.CurrentPage;
			if (page == null)
				throw new AseScriptException("There is no page to add the object to", null);
			page.AddChild(atom);
		}

		#endregion

		#region Text

		/// <summary>
		/// The object's text as the given kind asks.
		/// </summary>
		protected static string GetAtomText(Atom.Atom atom, ActionTextType type)
		{
			GetTextType textType;
			bool speechCodes, symbolOptions, usePreferredSymbolForm;
			ConvertTextType(type, out textType, out speechCodes, out symbolOptions, out usePreferredSymbolForm);
			return atom.GetText(textType, speechCodes, symbolOptions, usePreferredSymbolForm) ?? "";
		}

		/// <summary>
		/// What each kind of text asks of an object's GetText: plain text only, the text with its
		/// markup (formatting, symbols and speech), or the text as it is spoken.
		/// </summary>
		protected static void ConvertTextType(ActionTextType type, out GetTextType textType, out bool speechCodes, out bool symbolOptions, out bool usePreferredSymbolForm)
		{
			switch (type)
			{
				case ActionTextType.Markup:
					textType = GetTextType.TextMarkup;
					speechCodes = symbolOptions = usePreferredSymbolForm = true;
					break;
				case ActionTextType.Speaking:
					textType = GetTextType.Speaking;
					speechCodes = symbolOptions = false;
					usePreferredSymbolForm = true;
					break;
				default:
					textType = GetTextType.Plain;
					speechCodes = symbolOptions = usePreferredSymbolForm = false;
					break;
			}
		}

		public string Text
		{
			[ActionAttr(null, "GetText_DescriptionKey")]
			get { return GetAtomText(_atom, ActionTextType.TextOnly); }
			[ActionAttr(null, "SetText_DescriptionKey")]
			[param: ActionParam(ActionParamType.RichText, "SetText_text_desc")]
			set { _atom.SetText(value ?? "", true, SymbolateType.Default); }
		}

		/// <summary>
		/// Reads the object's text aloud, highlighting each word (and its symbol) as it is spoken;
		/// with wait the script goes on when the reading ends.
		/// </summary>
		[ActionAttr(null, "ReadAndHighlight_DescriptionKey", ActionCategory.Speech)]
		public void ReadAndHighlight(AtomContext context, [ActionParam(ActionParamType.Enum, "ReadAndHighlight_mode_desc")] ReadHighlightMode mode,
			[ActionParam(ActionParamType.Bool, "ReadAndHighlight_wait_desc")] bool wait)
		{
			if (wait)
				context.StartWait();
			_atom.ReadAndHighlightYourText(mode == ReadHighlightMode.HighlightWord ? PelteMex.Core.TTSHighlightType.Word : PelteMex.Core.TTSHighlightType.SymbolateButton,
				wait ? new PelteMex.Core.SoundFinishedCallback(context.EndWait) : null);
		}

		#endregion

		#region Name, visibility, selection

		public string Name
		{
			[ActionAttr(null, "GetName_DescriptionKey")]
			get { return _atom.Name; }
		}

		public bool Hidden
		{
			[ActionAttr(null, "GetHidden_DescriptionKey")]
			get { return _atom.Hidden; }
			[ActionAttr(null, "SetHidden_DescriptionKey")]
			[param: ActionParam(ActionParamType.Bool, "SetHidden_value_desc")]
			set { _atom.Hidden = value; }
		}

		[ActionAttr(null, "Show_DescriptionKey")]
		public void Show()
		{
			_atom.Hidden = false;
		}

		[ActionAttr(null, "Hide_DescriptionKey")]
		public void Hide()
		{
			_atom.Hidden = true;
		}

		public bool Selectable
		{
			[ActionAttr(null, "GetSelectable_DescriptionKey")]
			get { return _atom.Selectable; }
			[ActionAttr(null, "SetSelectable_DescriptionKey")]
			[param: ActionParam(ActionParamType.Bool, "SetSelectable_value_desc")]
			set { _atom.Selectable = value; }
		}

		/// <summary>
		/// How the object shows that it is selected; only some kinds of object have it.
		/// </summary>
		public virtual AtomSelectType SelectionType
		{
			[ActionAttr(null, "GetSelectionType_DescriptionKey")]
			get { throw NotSupported("selection type"); }
			[ActionAttr(null, "SetSelectionType_DescriptionKey")]
			[param: ActionParam(ActionParamType.Enum, "SetSelectionType_value_desc")]
			set { throw NotSupported("selection type"); }
		}

		#endregion

		#region Position and size

		public override double Xpos
		{
			get { return _atom.BoundingBox.X; }
			set { Rectangle r = _atom.BoundingBox; r.X = (int)Math.Round(value); _atom.BoundingBox = r; }
		}

		public override double Ypos
		{
			get { return _atom.BoundingBox.Y; }
			set { Rectangle r = _atom.BoundingBox; r.Y = (int)Math.Round(value); _atom.BoundingBox = r; }
		}

		public override double Width
		{
			get { return _atom.BoundingBox.Width; }
			set { Rectangle r = _atom.BoundingBox; r.Width = (int)Math.Round(value); _atom.BoundingBox = r; }
		}

		public override double Height
		{
			get { return _atom.BoundingBox.Height; }
			set { Rectangle r = _atom.BoundingBox; r.Height = (int)Math.Round(value); _atom.BoundingBox = r; }
		}

		[ActionAttr(null, "SetPosition2_DescriptionKey")]
		public void SetPosition([ActionParam("SetPosition2_x_desc")] double x, [ActionParam("SetPosition2_y_desc")] double y)
		{
			Rectangle r = _atom.BoundingBox;
			r.Location = new Point((int)Math.Round(x), (int)Math.Round(y));
			_atom.BoundingBox = r;
		}

		[ActionAttr(null, "SetPosition1_DescriptionKey")]
		public void SetPosition([ActionParam("SetPosition1_position_desc")] AsePosition position)
		{
			SetPosition(position.Xpos, position.Ypos);
		}

		/// <summary>
		/// Moves the object by dx, dy.
		/// </summary>
		[ActionAttr(null, "MovePosition2_DescriptionKey")]
		public void MovePosition([ActionParam("MovePosition2_dx_desc")] double dx, [ActionParam("MovePosition2_dy_desc")] double dy)
		{
			SetPosition(Xpos + dx, Ypos + dy);
		}

		[ActionAttr(null, "MovePosition1_DescriptionKey")]
		public void MovePosition([ActionParam("MovePosition1_offset_desc")] AsePosition offset)
		{
			MovePosition(offset.Xpos, offset.Ypos);
		}

		/// <summary>
		/// The object's rectangle on the page.
		/// </summary>
		[ActionAttr(null, "GetScreenRectangle_DescriptionKey")]
		public AseRectangle GetScreenRectangle()
		{
			return new AseRectangle(_atom.BoundingBox);
		}

		#endregion

		#region Colours

		/// <summary>
		/// The object's background colour.
		/// </summary>
		public override AseColor Color
		{
			get { return new AseColor(_atom.PropertyColor); }
			set { _atom.PropertyColor = value._color; _atom.Invalidate(); }
		}

		public AseColor BorderColor
		{
			[ActionAttr(null, "GetBorderColor_DescriptionKey", ActionCategory.Color)]
			get { return new AseColor((System.Drawing.Color)_atom.BorderColor); }
			[ActionAttr(null, "SetBorderColor_DescriptionKey", ActionCategory.Color)]
			set { _atom.BorderColor = value._color; _atom.Invalidate(); }
		}

		public AseColor TextColor
		{
			[ActionAttr(null, "GetTextColor_DescriptionKey", ActionCategory.Color)]
			get { return new AseColor(_atom.TextColor); }
			[ActionAttr(null, "SetTextColor_DescriptionKey", ActionCategory.Color)]
			set { _atom.TextColor = value._color; _atom.Invalidate(); }
		}

		public double BorderWidth
		{
			[ActionAttr(null, "GetBorderWidth_DescriptionKey")]
			get { return (int)_atom.BorderWidth; }
			[ActionAttr(null, "SetBorderWidth_DescriptionKey")]
			set { _atom.BorderWidth = (int)Math.Round(value); _atom.Invalidate(); }
		}

		#endregion
	}
}
