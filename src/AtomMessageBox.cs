/*
 * Builds a modal page with a centred message label and one to three buttons, each tied to a
 * DialogReturn value; the static helpers build one and call ShowDialog, and pressing a button
 * closes the page with that button's value. The constructor measures the button texts first, so
 * the widest and tallest set every button's size, then sizes the box and label from the message
 * and centres the box in the main window. It then lays the buttons in one row centred under the
 * label, halts all sounds and, when the speak-audio-cue setting is on, waits for playback to end
 * before speaking the message.
 */
using System;
using System.Drawing;
using System.Threading;
using PelteMex.Themes;
using PelteMex.Core;
using PelteMex.Interfaces;

namespace PelteMex
{
	namespace Atom
	{
		public class AtomMessageBox : PelteMex.Atom.Page
		{
			/// <summary>
			/// Gap between the label bottom and the button row.
			/// </summary>
			private const int LabelButtonSepY = 20;
			/// <summary>
			/// Gap between neighbouring buttons, also reused as the label's left inset.
			/// </summary>
			private const int ButtonSepX = 5;
			/// <summary>
			/// Padding added to every measured text width and height.
			/// </summary>
			private const int LabelLeeway = 14;
			/// <summary>
			/// Width budget used to wrap the message and button texts.
			/// </summary>
			private const int MaxDialogWd = 500;

			/// <summary>
			/// Maps each button back to its return value for button_OnButtonSelect.
			/// </summary>
			protected System.Collections.Generic.List<ButtonItem> _buttonList;

			private Label label;

			// generic message
			public static void Show(MainWindow mainWindow, string msg, string buttonText)
			{
				// A single button returning Ok; the return value is not passed on.
				AtomMessageBox messageBox = new AtomMessageBox(mainWindow, msg, buttonText, PelteMex.Interfaces.DialogReturn.Ok, null, PelteMex.Interfaces.DialogReturn.None, null, PelteMex.Interfaces.DialogReturn.None);

				messageBox.ShowDialog();			// blocking call
			}

			public override void PositionPageInMainWindow(Point offset, HorizontalJust hJust, VerticalJust vJust)
			{
				SetPosition(offset, hJust, vJust);
			}

			public static DialogReturn Ask(MainWindow mainWindow, string question, string answer1, string answer2, string answer3)
			{
				AtomMessageBox messageBox = new AtomMessageBox(mainWindow, question, answer1, PelteMex.Interfaces.DialogReturn.Button1,
															answer2, PelteMex.Interfaces.DialogReturn.Button2,
															answer3, PelteMex.Interfaces.DialogReturn.Button3);

				return messageBox.ShowDialog();			// blocking call
			}

			public static DialogReturn AskYesNoCancel(MainWindow mainWindow, string question)
			{
				AtomMessageBox messageBox = new AtomMessageBox(mainWindow, question, "Yes", PelteMex.Interfaces.DialogReturn.Yes,
															"No", PelteMex.Interfaces.DialogReturn.No,
															"Cancel", PelteMex.Interfaces.DialogReturn.Cancel);

				return messageBox.ShowDialog();			// blocking call
			}

			public static DialogReturn AskYesNo(MainWindow mainWindow, string question)
			{
				AtomMessageBox messageBox = new AtomMessageBox(mainWindow, question, "Yes", PelteMex.Interfaces.DialogReturn.Yes, 
															"No", PelteMex.Interfaces.DialogReturn.No, 
															null, PelteMex.Interfaces.DialogReturn.None);

				return messageBox.ShowDialog();			// blocking call
			}
			public static DialogReturn AskOkCancel(MainWindow mainWindow, string question)
			{
				AtomMessageBox messageBox = new AtomMessageBox(mainWindow, question, "OK", PelteMex.Interfaces.DialogReturn.Ok, 
															"Cancel", PelteMex.Interfaces.DialogReturn.Cancel, 
															null, PelteMex.Interfaces.DialogReturn.None);

				return messageBox.ShowDialog();			// blocking call
			}

			public static DialogReturn AskOk(MainWindow mainWindow, string prompt)
			{
				AtomMessageBox messageBox = new AtomMessageBox(mainWindow, prompt, "OK", PelteMex.Interfaces.DialogReturn.Ok, 
													null, PelteMex.Interfaces.DialogReturn.None, 
													null, PelteMex.Interfaces.DialogReturn.None);

				return messageBox.ShowDialog();			// blocking call
			}

			protected class ButtonItem
			{
				public Button Button;
				public DialogReturn RtrnValue;

				public ButtonItem(Button button, DialogReturn rtrnValue)
				{
					Button = button;
					RtrnValue = rtrnValue;
				}
			}

			private AtomMessageBox(MainWindow mainWindow) : base(mainWindow)
			{
				_buttonList = new System.Collections.Generic.List<ButtonItem>();
			}

			/// <summary>
			/// button1Text is required and throws ArgumentException when null. Button 3 is used
			/// only when button 2 is also given.
			/// </summary>
			public AtomMessageBox(MainWindow mainWindow, string msg, 
				string button1Text, PelteMex.Interfaces.DialogReturn rtrnValue1, 
				string button2Text, PelteMex.Interfaces.DialogReturn rtrnValue2, 
				string button3Text, PelteMex.Interfaces.DialogReturn rtrnValue3) : this(mainWindow) 
			{

				if (button1Text == null)
				{
					throw new System.ArgumentException("AtomMessageBox.ctor - no button text");
				}
				
				Theme = AppMngr.GetTheme(new Guid("4117ceaa-81c0-4638-9640-1a5f2ea24770"));

				TextFormatting tf = DefaultTextFormat();
				tf.TheColor = Color.Black;

				// Label
				TextFormatting btnFormat = DefaultButtonFormat();

				int btnWd, btnHgt, totalBtnWd;
				// Button sizes are needed first, because the total button row width sets the
				// minimum label and box width.
				CalculateButtonDimensions(button1Text, button2Text, button3Text, btnFormat, out btnWd, out btnHgt, out totalBtnWd);

				Rectangle boxRect, labelRect;
				CalculateRects(msg, tf, totalBtnWd, btnHgt, out boxRect, out labelRect);

				BoundingBox = boxRect;
				AddChild(label);

				label = new Label(mainWindow, TextContent.ConvertRawText(msg), tf, HorizontalJust.Center, VerticalJust.Center, labelRect);
				AddChild(label);

				// Buttons
				// Button 1
				int tmpBtn1X = (ClientRect.Width - totalBtnWd)/2;
				// Buttons sit one gap below the label.
				int tmpBtn1Y = labelRect.Bottom + LabelButtonSepY;

				Button button1 = AddButton(button1Text, btnFormat, btnWd, btnHgt,
											tmpBtn1X, tmpBtn1Y, rtrnValue1);

				// Button 2
				if (button2Text != null)
				{
					int tmpBtn2X = tmpBtn1X + btnWd + ButtonSepX;
					int tmpBtn2Y = tmpBtn1Y;

					Button button2 = AddButton(button2Text, btnFormat, btnWd, btnHgt,
								tmpBtn2X, tmpBtn2Y, rtrnValue2);

					// Button 3
					if (button3Text != null)
					{
						int tmpBtn3X = tmpBtn1X + 2*btnWd + 2*ButtonSepX;
						int tmpBtn3Y = tmpBtn1Y;

						Button button3 = AddButton(button3Text, btnFormat, btnWd, btnHgt,
							tmpBtn3X, tmpBtn3Y, rtrnValue3);
					}
				}

				// Halted before speaking so an earlier sound doesn't play over the message.
				mainWindow.AppMngr.SoundManager.HaltAllSounds();

				if (ShouldSpeakMessages())
				{
					// Polls every 10 ms on the calling thread until playback ends, before
					// speaking.
					while (mainWindow.AppMngr.SoundManager.IsPlaying())
					{
						Thread.Sleep(10);
					}

					AppMngr.SoundManager.SpeakAudioCue(msg);
				}
			}

			/// <summary>
			/// Creates a label-only button at the given position and registers it in _buttonList
			/// and as a child.
			/// </summary>
			private Button AddButton(string text, TextFormatting format, int btnWd, int btnHgt, 
									 int bx, int by, DialogReturn rtrnValue)
			{
				Button btn = new Button(_mainWindow, new Rectangle(bx, by, btnWd, btnHgt),
					(PelteMex.LWData.SymbolReference)null, text, SmartSymLayout.LabelOnlyCenter, format);
				// Marked as a system button.
				btn.AddCapabilities(Capability.SystemButton);
				btn.LayoutType = AtomLayoutType.Fill;
				btn.OnButtonSelect += new Button.OnButtonSelectHandler(button_OnButtonSelect);
				_buttonList.Add(new ButtonItem(btn, rtrnValue));
				AddChild(btn);
				btn.UpdateTransform();
				return btn;
			}

			private void AdjustButtonWidths(ref int btnWd, ref int btnHgt)
			{
				ThemePropHelper th = new ThemePropHelper(this, _mainWindow.Theme, PelteMex.Themes.Theme.Class.Button, GetSubClassId());
				// Swaps the measured text size for the theme's window rectangle of a button of
				// that size, so the final size includes the theme frame.
				Rectangle wndRect = th.GetRect(ThemeRect.Window, new Rectangle(0, 0, btnWd, btnHgt));
				btnWd = wndRect.Width;
				btnHgt = wndRect.Height;
			}

			private ThemeSubClassId GetSubClassId()
			{
				return new ThemeSubClassId(ThemeSubClassGroup.System, 1, 0);
			}

			private void CalculateButtonDimensions(string btn1, string btn2, string btn3, 
				TextFormatting format, out int btnWd, out int btnHgt, out int totalWd)
			{
				// Missing buttons keep -1, so they never win the largest-size comparison below.
				float btn1Width, btn2Width = -1, btn3Width = -1;
				float btn1Height, btn2Height = -1, btn3Height = -1;

				// A third button counts only when a second one is given.
				int numButtons = 1;
				if (btn2 != null) { numButtons++; if (btn3 != null) { numButtons++; } }

				// Each button's share of the width budget: one button gets 490, two get 242, three
				// get 160.
				int maxWd = (MaxDialogWd - 2*ButtonSepX - (numButtons-1)*ButtonSepX)/numButtons;

				TextContent.GetTextExtent(this, btn1, format, maxWd, false, out btn1Width, out btn1Height);
				btn1Width += LabelLeeway; btn1Height += LabelLeeway;

				if (btn2 != null)
				{
					TextContent.GetTextExtent(this, TextContent.ConvertRawText(btn2), format, maxWd, false,
						out btn2Width, out btn2Height);
					btn2Width += LabelLeeway; btn2Height += LabelLeeway;
					if (btn3 != null)
					{
						TextContent.GetTextExtent(this, TextContent.ConvertRawText(btn3), format, maxWd, false,
							out btn3Width, out btn3Height);
						btn3Width += LabelLeeway; btn3Height += LabelLeeway;
					}
				}

				// Every button takes the largest width and height of all given texts.
				btnWd = (int)btn1Width;
				if (btn2Width > btnWd) { btnWd = (int)btn2Width; }
				if (btn3Width > btnWd) { btnWd = (int)btn3Width; }

				btnHgt = (int)btn1Height;
				if (btn2Height > btnHgt) { btnHgt = (int)btn2Height; }
				if (btn3Height > btnHgt) { btnHgt = (int)btn3Height; }

				AdjustButtonWidths(ref btnWd, ref btnHgt);

				// Three buttons of width 80 give a row of 250: three widths plus two 5-pixel gaps.
				totalWd = numButtons*btnWd + ButtonSepX*(numButtons-1);
			}

			private void CalculateRects(string msg, TextFormatting format, int totalBtnWd, int btnHgt,
				out Rectangle boxRect, out Rectangle labelRect)
			{
				float width, height;
				// The message wraps at 472 pixels.
				TextContent.GetTextExtent(this, TextContent.ConvertRawText(msg), format, MaxDialogWd - 28, false, 
					out width, out height);
				width += LabelLeeway; height += LabelLeeway;

				// The label is widened so the button row fits under it.
				if (width < totalBtnWd) { width = totalBtnWd; }

				// Width is text plus 10; height is text plus button height, the label gap and 45
				// more. A 200x40 text with 30-pixel buttons gives 210x135.
				boxRect = new Rectangle(0, 0, (int)width + 10, (int)height + btnHgt + LabelButtonSepY + 5 + 35 + 5);
				// Centred in the main window; in an 800x600 client area the 210x135 box lands at
				// 295,232.
				boxRect.X = (_mainWindow.ClientRect.Width - boxRect.Width)/2;
				boxRect.Y = (_mainWindow.ClientRect.Height - boxRect.Height)/2;

				// The label starts 30 pixels down and 5 in, at the measured text size.
				labelRect = new Rectangle(ButtonSepX, 30, (int)width, (int)height);
			}

			private bool ShouldSpeakMessages()
			{
				if (AppMngr.SettingsCache.SpeakAudioCue)
				{
					return true;
				}

				return false;
			}

			private void button_OnButtonSelect(Object sender, System.Windows.Forms.MouseEventArgs args)
			{
				// Closes with the value paired to the pressed button; a sender not in the list
				// throws ArgumentException.
				foreach (ButtonItem itm in _buttonList)
				{
					if (itm.Button == sender)
					{
						Close(itm.RtrnValue);

						return;
					}
				}

				throw new System.ArgumentException("AtomMessageBox.button_OnButtonSelect - impossible button", "sender");
			}

			/// <summary>
			/// Message text uses 12-point Verdana in black on a transparent background; buttons use
			/// the same at 11 points.
			/// </summary>
			private static TextFormatting DefaultTextFormat()
			{
				return new TextFormatting(new FontDescr("Verdana", 12, FontStyle.Regular), Color.Black, Color.Transparent);
			}

			private static TextFormatting DefaultButtonFormat()
			{
				return new TextFormatting(new FontDescr("Verdana", 11, FontStyle.Regular), Color.Black, Color.Transparent);
			}
		}
	}
}
