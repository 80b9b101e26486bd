using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PelteMex.WinControls;
using SymbolEditor;
using ZenreNix.SliderBar;
using Editor = SymbolEditor.SymbolEditor;

namespace PelteMex.Tests.SymbolEditor
{
	/// <summary>
	/// Opens the symbol editor window on an image and works it as a user does: the mouse and keys
	/// on the edit window, the toolbar buttons and their drop-down menus, the menu bar and the
	/// status strip. Points are given in image pixels and turned into the window's own at its
	/// current zoom.
	/// </summary>
	internal sealed class EditorDriver : IDisposable
	{
		public readonly Editor Form;
		public readonly ImageEditWin Win;

		public EditorDriver(Editor form)
		{
			Form = form;
			Form.Show();
			Application.DoEvents();
			Win = Find<ImageEditWin>(Form);
		}

		/// <summary>
		/// A white image of the given size, opened as the main window opens a symbol.
		/// </summary>
		public static EditorDriver OnWhite(int width, int height)
		{
			Bitmap image = new Bitmap(width, height);
			using (Graphics g = Graphics.FromImage(image))
				g.Clear(Color.White);
			return new EditorDriver(new Editor(image, width, height));
		}

		internal static T Find<T>(Control parent) where T : Control
		{
			foreach (Control c in parent.Controls)
			{
				T found = c as T ?? Find<T>(c);
				if (found != null)
					return found;
			}
			return null;
		}

		private static System.Collections.Generic.IEnumerable<T> FindAll<T>(Control parent) where T : Control
		{
			foreach (Control c in parent.Controls)
			{
				if (c is T)
					yield return (T)c;
				foreach (T found in FindAll<T>(c))
					yield return found;
			}
		}

		private static object Call(object target, Type declaring, string method, params object[] args)
		{
			return declaring.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null,
				args.Select(a => a.GetType()).ToArray(), null).Invoke(target, args);
		}

		private Point ToWindow(Point image)
		{
			Rectangle page = Win.GetLayerScreenBounds();
			return new Point(page.X + (int)((image.X + 0.5f) * Win.Scale), page.Y + (int)((image.Y + 0.5f) * Win.Scale));
		}

		/// <summary>
		/// Presses the left button at the first point, moves through the others and lets go at the
		/// last.
		/// </summary>
		public void Drag(params Point[] imagePoints)
		{
			Point p = ToWindow(imagePoints[0]);
			Call(Win, typeof(Control), "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
			foreach (Point ip in imagePoints.Skip(1))
			{
				p = ToWindow(ip);
				Call(Win, typeof(Control), "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, p.X, p.Y, 0));
			}
			Call(Win, typeof(Control), "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
			Application.DoEvents();
		}

		public void Click(Point imagePoint)
		{
			Drag(imagePoint);
		}

		public void Type(char key)
		{
			Call(Win, typeof(Control), "OnKeyPress", new KeyPressEventArgs(key));
		}

		public void Press(Keys keys)
		{
			Call(Win, typeof(Control), "OnKeyDown", new KeyEventArgs(keys));
		}

		public Color Pixel(int x, int y)
		{
			using (Bitmap image = Form.GetCompositeBitmap())
				return image.GetPixel(x, y);
		}

		public DvToolbarButton Button(string text)
		{
			WinDvToolbar toolbar = Find<WinDvToolbar>(Form);
			return (DvToolbarButton)toolbar.Toolbar.FindItem(item => (item as DvToolbarButton)?.Text == text, true);
		}

		public void ClickButton(string text)
		{
			DvToolbarButton button = Button(text);
			button.OnMouseDown(2, 2, MouseButtons.Left);
			button.OnMouseUp(2, 2, MouseButtons.Left);
			Application.DoEvents();
		}

		/// <summary>
		/// Opens the drop-down of a split button by its arrow and picks the entry of that text.
		/// </summary>
		public void PickFromDropDown(string button, string entry)
		{
			SymEdToolbarSplitButton split = (SymEdToolbarSplitButton)Button(button);
			split.OnMouseDown(split.Width - 2, 2, MouseButtons.Left);
			split.OnMouseUp(split.Width - 2, 2, MouseButtons.Left);
			FieldInfo itemsField = typeof(SymEdToolbarSplitButton).GetField("_dropdownItems", BindingFlags.Instance | BindingFlags.NonPublic);
			FieldInfo menuField = typeof(SymEdToolbarSplitButton).GetField("_popupMenu", BindingFlags.Instance | BindingFlags.NonPublic);
			int index = Array.FindIndex((SymEdDropdownItem[])itemsField.GetValue(split), item => item.Text == entry);
			((DvPopupMenu)menuField.GetValue(split)).SelectItem(index);
			Application.DoEvents();
		}

		/// <summary>
		/// The first control of that type in the window, or null.
		/// </summary>
		public T Part<T>() where T : Control
		{
			return Find<T>(Form);
		}

		/// <summary>
		/// Points at a place in a property pane editor and releases the button there.
		/// </summary>
		public void PickInPane<T>(Point p) where T : Control
		{
			T editor = Part<T>();
			Call(editor, typeof(Control), "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0));
			Call(editor, typeof(Control), "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
			Application.DoEvents();
		}

		/// <summary>
		/// The colour editor's slider whose tracker has this colour.
		/// </summary>
		public MACTrackBar Slider(Color tracker)
		{
			return FindAll<MACTrackBar>(Form).First(s => s.TrackerColor == tracker);
		}

		public void DragSlider(MACTrackBar slider, int x)
		{
			Call(slider, typeof(Control), "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, slider.Height / 2, 0));
			Call(slider, typeof(Control), "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, x, slider.Height / 2, 0));
		}

		public ToolStripMenuItem MenuItem(string menu, string item)
		{
			ToolStripMenuItem top = Form.MainMenuStrip.Items.Cast<ToolStripMenuItem>().First(i => i.Text == menu);
			return top.DropDownItems.OfType<ToolStripMenuItem>().First(i => i.Text == item);
		}

		public ToolStripItem StatusItem(string text)
		{
			return Find<StatusStrip>(Form).Items.Cast<ToolStripItem>().First(i => i.Text == text);
		}

		public void Dispose()
		{
			Form.Dispose();
		}
	}
}
