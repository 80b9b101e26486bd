/*
 * Draws checkbox and radio-button glyphs for a themed state control, using the visual-style
 * renderer when the application renders with visual styles and ControlPaint otherwise. The
 * constructor builds five parts in a fixed order into _partList. Draw paints only the transparent
 * background part. Each glyph part picks what to draw from the ControlState and skips states
 * outside its checked or unchecked group. ThemeScrollBarClass only binds a theme class to the name
 * "ScrollBar".
 */
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using System.Drawing;
using System.Drawing.Drawing2D;

using PelteMex.Core;

namespace PelteMex.Themes{
	#region System Classes

	#region State Controls

	/// <summary>
	/// Summary description for ThemedStateControl.
	/// </summary>
	public abstract class ThemedStateControl : ThemeSubClass{
		/// <summary>
		/// Maps a part identifier to a new part bound to this subclass, and any other identifier
		/// gives null. The constructor calls this virtual method, so a derived override runs before
		/// the derived class's own constructor body and cannot rely on fields that body sets.
		/// </summary>
		protected virtual ThemePart CreatePart(ThemeStateControlClass.Part part){
			ThemePart p;

			switch (part){
				case ThemeStateControlClass.Part.Background:
					p = new BackPart(this);
					break;
				case ThemeStateControlClass.Part.CheckCheck:
					p = new CheckCheckPart(this);
					break;
				case ThemeStateControlClass.Part.CheckFrame:
					p = new CheckFramePart(this);
					break;
				case ThemeStateControlClass.Part.RadioRadio:
					p = new RadioRadioPart(this);
					break;
				case ThemeStateControlClass.Part.RadioFrame:
					p = new RadioFramePart(this);
					break;
				default:
					p = null;
					break;
			}

			return p;
		}

		/// <summary>
		/// Parts are added in this order, so _partList holds Background at index 0, then
		/// CheckFrame, CheckCheck, RadioFrame and RadioRadio at indexes 1 to 4. Draw depends on
		/// index 0 being the background, so reordering these calls changes what Draw paints.
		/// </summary>
		public ThemedStateControl(ThemeClass themeClass, System.String name, ThemeSubClassId id) : base(themeClass, name, id){
			AddPart( ThemeStateControlClass.Part.Background );
			AddPart( ThemeStateControlClass.Part.CheckFrame );
			AddPart( ThemeStateControlClass.Part.CheckCheck );
			AddPart( ThemeStateControlClass.Part.RadioFrame );
			AddPart( ThemeStateControlClass.Part.RadioRadio );
		}

		private void AddPart(ThemeStateControlClass.Part part)
		{
			ThemePart p = CreatePart( part );
			_partList.Add( p );
		}

		/// <summary>
		/// Paints only the background part and passes ControlState.Normal whatever state the caller
		/// gives. The glyph parts are not drawn from here.
		/// </summary>
		public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state){
			_partList[ 0 ].Draw( dc, rect, props, ControlState.Normal );
		}

		#region Parts

		private class BackPart : ThemePart{
			/// <summary>
			/// Sets this part's own background and border colors to transparent, and it keeps the
			/// base drawing behaviour.
			/// </summary>
			public BackPart(ThemeSubClass subClass) : base(subClass, "BackPart"){
				_prop.BgColor = Color.Transparent;
				_prop.BorderColor = Color.Transparent;
			}
		}

		private class CheckCheckPart : ThemePart{
			public CheckCheckPart(ThemeSubClass subClass) : base(subClass, "CheckCheckPart"){}
			/// <summary>
			/// Draws the check mark only for the four checked states.
			/// </summary>
			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state){
				if (Application.RenderWithVisualStyles){
					VisualStyleElement element;

					// An unchecked state reaches the return and nothing is drawn, because
					// CheckFramePart handles those states.
					if (state == ControlState.CheckedDisabled)
						element = VisualStyleElement.Button.CheckBox.CheckedDisabled;
					else if (state == ControlState.CheckedHot)
						element = VisualStyleElement.Button.CheckBox.CheckedHot;
					else if (state == ControlState.CheckedNormal)
						element = VisualStyleElement.Button.CheckBox.CheckedNormal;
					else if (state == ControlState.CheckedPressed)
						element = VisualStyleElement.Button.CheckBox.CheckedPressed;
					else
						return;

					// A new renderer is built on each call for the chosen element and paints it to
					// fill rect.
					VisualStyleRenderer vsr = new VisualStyleRenderer(element);
					vsr.DrawBackground(dc.Graphics, rect);
				}
				else{
					// ButtonState has no hot flag, so both CheckedHot and CheckedPressed become
					// Checked | Pushed, and disabled adds Inactive. Any unchecked state matches no
					// branch and draws nothing.
					if (state == ControlState.CheckedDisabled)
						ControlPaint.DrawCheckBox(dc.Graphics, rect, ButtonState.Checked | ButtonState.Inactive);
					else if (state == ControlState.CheckedHot)
						ControlPaint.DrawCheckBox(dc.Graphics, rect, ButtonState.Checked | ButtonState.Pushed);
					else if (state == ControlState.CheckedNormal)
						ControlPaint.DrawCheckBox(dc.Graphics, rect, ButtonState.Checked);
					else if (state == ControlState.CheckedPressed)
						ControlPaint.DrawCheckBox(dc.Graphics, rect, ButtonState.Checked | ButtonState.Pushed);
				}
			}
		}

		private class CheckFramePart : ThemePart{
			public CheckFramePart(ThemeSubClass subClass) : base(subClass, "CheckFramePart"){}

			/// <summary>
			/// Draws the empty box only for the four unchecked states.
			/// </summary>
			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state){
				if (Application.RenderWithVisualStyles){
					VisualStyleElement element;

					// A checked state returns without drawing, because CheckCheckPart draws those.
					if (state == ControlState.UncheckedDisabled)
						element = VisualStyleElement.Button.CheckBox.UncheckedDisabled;
					else if (state == ControlState.UncheckedHot)
						element = VisualStyleElement.Button.CheckBox.UncheckedHot;
					else if (state == ControlState.UncheckedNormal)
						element = VisualStyleElement.Button.CheckBox.UncheckedNormal;
					else if (state == ControlState.UncheckedPressed)
						element = VisualStyleElement.Button.CheckBox.UncheckedPressed;
					else
						return;

					VisualStyleRenderer vsr = new VisualStyleRenderer(element);
					vsr.DrawBackground(dc.Graphics, rect);
				}
				else{
					// UncheckedNormal maps to ButtonState.Normal, while UncheckedHot and
					// UncheckedPressed both map to Pushed. For example, hovering with visual
					// styles off draws the same sunken box as a click.
					if (state == ControlState.UncheckedDisabled)
						ControlPaint.DrawCheckBox(dc.Graphics, rect, ButtonState.Inactive);
					else if (state == ControlState.UncheckedHot)
						ControlPaint.DrawCheckBox(dc.Graphics, rect, ButtonState.Pushed);
					else if (state == ControlState.UncheckedNormal)
						ControlPaint.DrawCheckBox(dc.Graphics, rect, ButtonState.Normal);
					else if (state == ControlState.UncheckedPressed)
						ControlPaint.DrawCheckBox(dc.Graphics, rect, ButtonState.Pushed);
				}
			}
		}

		private class RadioRadioPart : ThemePart{
			public RadioRadioPart(ThemeSubClass subClass) : base(subClass, "RadioRadioPart"){
				
			}

			/// <summary>
			/// Radio counterpart of CheckCheckPart: it draws the selected dot only for the four
			/// checked states.
			/// </summary>
			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state){
				if (Application.RenderWithVisualStyles){
					VisualStyleElement element;

					// An unchecked state returns here, and RadioFramePart draws it.
					if (state == ControlState.CheckedDisabled)
						element = VisualStyleElement.Button.RadioButton.CheckedDisabled;
					else if (state == ControlState.CheckedHot)
						element = VisualStyleElement.Button.RadioButton.CheckedHot;
					else if (state == ControlState.CheckedNormal)
						element = VisualStyleElement.Button.RadioButton.CheckedNormal;
					else if (state == ControlState.CheckedPressed)
						element = VisualStyleElement.Button.RadioButton.CheckedPressed;
					else
						return;

					VisualStyleRenderer vsr = new VisualStyleRenderer(element);
					vsr.DrawBackground(dc.Graphics, rect);
				}
				else{
					// Same state mapping as the checkbox fallback, drawn with DrawRadioButton: Hot
					// and Pressed both add Pushed, and Disabled adds Inactive.
					if (state == ControlState.CheckedDisabled)
						ControlPaint.DrawRadioButton(dc.Graphics, rect, ButtonState.Checked | ButtonState.Inactive);
					else if (state == ControlState.CheckedHot)
						ControlPaint.DrawRadioButton(dc.Graphics, rect, ButtonState.Checked | ButtonState.Pushed);
					else if (state == ControlState.CheckedNormal)
						ControlPaint.DrawRadioButton(dc.Graphics, rect, ButtonState.Checked);
					else if (state == ControlState.CheckedPressed)
						ControlPaint.DrawRadioButton(dc.Graphics, rect, ButtonState.Checked | ButtonState.Pushed);
				}
			}
		}

		private class RadioFramePart : ThemePart{
			public RadioFramePart(ThemeSubClass subClass) : base(subClass, "RadioFramePart"){}

			/// <summary>
			/// Radio counterpart of CheckFramePart, drawing the empty circle only for unchecked
			/// states.
			/// </summary>
			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state){
				if (Application.RenderWithVisualStyles){
					VisualStyleElement element;

					// A checked state returns without drawing, because RadioRadioPart covers it.
					if (state == ControlState.UncheckedDisabled)
						element = VisualStyleElement.Button.RadioButton.UncheckedDisabled;
					else if (state == ControlState.UncheckedHot)
						element = VisualStyleElement.Button.RadioButton.UncheckedHot;
					else if (state == ControlState.UncheckedNormal)
						element = VisualStyleElement.Button.RadioButton.UncheckedNormal;
					else if (state == ControlState.UncheckedPressed)
						element = VisualStyleElement.Button.RadioButton.UncheckedPressed;
					else
						return;

					VisualStyleRenderer vsr = new VisualStyleRenderer(element);
					vsr.DrawBackground(dc.Graphics, rect);
				}
				else{
					// UncheckedNormal gives a plain circle, and Hot or Pressed gives a pushed one.
					// Any checked state draws nothing on this fallback path.
					if (state == ControlState.UncheckedDisabled)
						ControlPaint.DrawRadioButton(dc.Graphics, rect, ButtonState.Inactive);
					else if (state == ControlState.UncheckedHot)
						ControlPaint.DrawRadioButton(dc.Graphics, rect, ButtonState.Pushed);
					else if (state == ControlState.UncheckedNormal)
						ControlPaint.DrawRadioButton(dc.Graphics, rect, ButtonState.Normal);
					else if (state == ControlState.UncheckedPressed)
						ControlPaint.DrawRadioButton(dc.Graphics, rect, ButtonState.Pushed);
				}
			}
		}

		#endregion Parts

		#endregion State Controls

	}

	#endregion System Classes

	#region OS Classes

	#region ScrollBars
	/// <summary>
	/// Summary description for ThemeScrollBarClass.
	/// </summary>
	public abstract class ThemeScrollBarClass : ThemeClass{
		/// <summary>
		/// Passes the object type on to the base together with the fixed class name "ScrollBar".
		/// The constructor is protected, so only derived scrollbar classes can create it.
		/// </summary>
		protected ThemeScrollBarClass(Theme theme, System.Type objectType) : base(theme, objectType, "ScrollBar"){}
	}

	#endregion ScrollBars
	#endregion OS Classes
}
