/*
 * A button split into a main area and a 20-pixel drop-arrow area whose side depends on
 * RightToLeft. CalcRects recomputes both areas after size, location or RightToLeft changes.
 * Pressing the arrow area raises DropClick at once. Pressing the main area captures the mouse, and
 * releasing inside it raises ButtonClick. When _ignoreDropRect is set, the whole control behaves
 * as the main button. A Normal, Hover or Pressed state, changed by mouse events, chooses the
 * visual-style elements used for painting.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;
using System.ComponentModel;

using PelteMex.Core;

namespace PelteMex.WinControls
{
	public class DvSplitButton : Control
	{
		#region Events

		[Browsable(true), Description("Occurs when the button area of the split button is clicked"), Category("Events")]
		public event EventHandler ButtonClick;

		[Browsable(true), Description("Occurs when the drop arrow area of the split button is clicked"), Category("Events")]
		public event EventHandler DropClick;

		#endregion
	
		#region Properties

		[Browsable(true), Category("Appearance")]
		public System.Drawing.ContentAlignment TextAlign
		{
			get { return _textAlign; }
			set
			{
				_textAlign = value;
				Invalidate();
			}
		}

		/// <summary>
		/// The ToolTip is created on the first set and then reused; reading the property before any
		/// set returns an empty string.
		/// </summary>
		[Browsable(true), Category("Appearance")]
		public string ToolTipText
		{
			get
			{
				if(_toolTip == null)
				{
					return "";
				}
				return _toolTip.GetToolTip(this);
			}
			set
			{
				if(_toolTip == null)
				{
					_toolTip = new ToolTip();
					_toolTip.ShowAlways = true;
				}
				_toolTip.Active = true;
				_toolTip.SetToolTip(this, value);
			}
		}

		[Browsable(true), Category("Appearance")]
		public override RightToLeft RightToLeft
		{
			get { return base.RightToLeft; }
			set
			{
				base.RightToLeft = value;
				CalcRects();
				Invalidate();
			}
		}

		#endregion
		#region Methods

		/// <summary>
		/// The areas are recomputed after the base handler has updated Width and Height.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged (e);
			CalcRects();
		}

		protected override void OnLocationChanged(EventArgs e)
		{
			base.OnLocationChanged (e);
			CalcRects();
		}

		/// <summary>
		/// Drop clicks fire on press with no capture. A button press captures the mouse so that
		/// move and release events arrive even when the pointer is outside the control.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (_ignoreDropRect)
			{
				if (ClientRectangle.Contains(e.Location))
				{
					SetState(ControlState.Pressed);
					Capture = true;
					_mouseDown = true;
				}
			}
			else
			{
				if (_dropRect.Contains(e.Location))
				{
					// Clears the press flag so a following release cannot be counted as a button
					// click.
					_mouseDown = false;
					OnDropClicked();
				}
				else if (_buttonRect.Contains(e.Location))
				{
					SetState(ControlState.Pressed);
					Capture = true;
					_mouseDown = true;
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// While a press is held, dragging off the control shows Hover and returning shows
			// Pressed, so releasing outside visibly cancels.
			if (Capture && _mouseDown)
			{
				if (ClientRectangle.Contains(e.Location))
				{
					SetState(ControlState.Pressed);
				}
				else
				{
					SetState(ControlState.Hover);
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (_ignoreDropRect)
			{
				//When _ignoreDropRect is true, we're ignoring the drop down rect, so always treat like a button click.
				if (ClientRectangle.Contains(e.Location) && _mouseDown)
				{
					SetState(ControlState.Hover);
					OnButtonClick();
				}

				Capture = false;
				_mouseDown = false;
				return;
			}

			// A click needs both a press that started in the button area and a release inside it.
			if (_buttonRect.Contains(e.Location) && _mouseDown)
			{
				SetState(ControlState.Hover);
				OnButtonClick();
			}
			else if (_dropRect.Contains(e.Location))
			{
				SetState(ControlState.Hover);
			}
			else
			{
				SetState(ControlState.Normal);
			}

			Capture = false;
			_mouseDown = false;
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave (e);
			// While the mouse is captured by a held press, leaving does not reset the state, so
			// the press can still finish.
			if (!Capture)
			{
				SetState(ControlState.Normal);
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter (e);
			SetState(ControlState.Hover);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			if (Application.RenderWithVisualStyles)
			{
				if (_renderer == null)
				{
					// Created once; the calls below switch its element with SetParameters before
					// each draw.
					_renderer = new VisualStyleRenderer(VisualStyleElement.Button.PushButton.Normal);
				}
				
				VisualStyleElement buttonStyle = null;
				VisualStyleElement dropStyle = null;
				
				if (_state == ControlState.Hover)
				{
					buttonStyle = VisualStyleElement.ToolBar.SplitButton.Hot;
					dropStyle = VisualStyleElement.ToolBar.SplitButtonDropDown.Hot;
				}
				else if (_state == ControlState.Pressed)
				{
					buttonStyle = VisualStyleElement.ToolBar.SplitButton.Pressed;
					dropStyle = VisualStyleElement.ToolBar.SplitButtonDropDown.Pressed;
				}
				else //Normal/Disabled/etc.
				{
					buttonStyle = VisualStyleElement.ToolBar.SplitButton.Hot;
					dropStyle = VisualStyleElement.ToolBar.SplitButtonDropDown.Hot;
				}
				
				_renderer.SetParameters(buttonStyle);
				_renderer.DrawBackground(e.Graphics, _buttonRect);
				
				_renderer.SetParameters(dropStyle);
				_renderer.DrawBackground(e.Graphics, _dropRect);
			}
			else
			{
				// Without visual styles both areas are drawn in the normal state, whatever _state
				// is.
				ControlPaint.DrawComboButton(e.Graphics, _dropRect, ButtonState.Normal);
				ControlPaint.DrawButton(e.Graphics, _buttonRect, ButtonState.Normal);
			}
			
			TextFormatFlags flags = TextFormatFlags.EndEllipsis |
				TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding;
			// Adds alignment flags derived from TextAlign by Common.TextAlignToTextFormat.
			flags = flags | Common.TextAlignToTextFormat(TextAlign);
			
			Rectangle textRect = _buttonRect;
			// Insets the text TEXT_BORDER_WIDTH px from the button's left edge.
			textRect.X += TEXT_BORDER_WIDTH;
			// Shrinks the width by the same inset, so the text's right edge stays where it was.
			textRect.Width -= TEXT_BORDER_WIDTH;
			
			TextRenderer.DrawText(e.Graphics, Text, Font, textRect, ForeColor, flags);
		}

		#endregion
		
		#region Protected/Private Members
		/// <summary>
		/// Fixed width of the drop-arrow area; a zero divider thickness means the two areas touch.
		/// </summary>
		private const int DROP_RECT_WIDTH = 20;
		private const int DIVIDER_THICKNESS = 0;
		private const int TEXT_BORDER_WIDTH = 5;
		
		private System.Drawing.ContentAlignment _textAlign;
		private Rectangle _dropRect;
		private Rectangle _buttonRect;
		private Rectangle _dividerRect;
		private ControlState _state;
		private VisualStyleRenderer _renderer;
		private ToolTip _toolTip;
		private bool _mouseDown;
	
		/// <summary>
		/// Subclasses set this to make the whole control act as one button, with no drop area.
		/// </summary>
		protected bool _ignoreDropRect;

		/// <summary>
		/// Repaints only when the state actually changes.
		/// </summary>
		private void SetState(ControlState state)
		{
			if (_state != state)
			{
				_state = state;
				Invalidate();
			}
		}

		private VisualStyleElement StateToStyle(ControlState state)
		{
			switch(state)
			{
				case ControlState.Normal:
					return VisualStyleElement.Button.PushButton.Normal;

				case ControlState.Hover:
					return VisualStyleElement.Button.PushButton.Hot;

				case ControlState.Pressed:
					return VisualStyleElement.Button.PushButton.Pressed;

				case ControlState.Disabled:
					return VisualStyleElement.Button.PushButton.Disabled;
			}
			return null;
		}

		/// <summary>
		/// For example, with Width 100, left to right puts the drop area at 80-100 and the button
		/// at 0-80; right to left puts the drop area at 0-20 and the button at 20-100.
		/// </summary>
		private void CalcRects()
		{
			int dropWidth = DROP_RECT_WIDTH;
			int divider = DIVIDER_THICKNESS;

			if (RightToLeft == RightToLeft.Yes)
			{
				_dropRect = new Rectangle(0, 0, dropWidth, Height);				
				_buttonRect = new Rectangle(dropWidth + divider, 0, Width - dropWidth - divider, Height);				
				_dividerRect = new Rectangle(_dropRect.Right, 0, divider, Height);
			}
			else
			{
				_dropRect = new Rectangle(Width - dropWidth, 0, dropWidth, Height);
				_buttonRect = new Rectangle(0, 0, Width - dropWidth - divider, Height);				
				_dividerRect = new Rectangle(_buttonRect.Right, 0, divider, Height);
			}
		}

		/// <summary>
		/// Raises the event only when handlers are attached; subclasses can override to add
		/// behaviour.
		/// </summary>
		protected virtual void OnDropClicked()
		{
			if (DropClick != null)
			{
				DropClick(this, EventArgs.Empty);
			}
		}

		protected virtual void OnButtonClick()
		{
			if (ButtonClick != null)
			{
				ButtonClick(this, EventArgs.Empty);
			}
		}
	
		#endregion
	}
}
