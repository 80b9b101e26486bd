/*
 * Exercises the symbol editor's whole-image operations through EditorDriver: colour filters and
 * flips picked from toolbar drop-downs, marquee cut, copy and paste, status-bar zoom, and opening
 * a vector image file written on the spot. The test images are white with one red rectangle from
 * Picture, so each operation can be checked at a few known pixels. Ctrl+Z presses show that each
 * operation is its own undo step.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SymbolEditor;
using Xunit;
using Editor = SymbolEditor.SymbolEditor;

namespace PelteMex.Tests.SymbolEditor
{
	/// <summary>
	/// Colour filters, flips and turns, cut, copy and paste, zoom, and vector images.
	/// </summary>
	public class TransformTests
	{
		private static readonly int White = Color.White.ToArgb();
		private static readonly int Red = Color.Red.ToArgb();

		/// <summary>
		/// Red drawn outside the image is simply clipped by GDI+.
		/// </summary>
		private static Bitmap Picture(int width, int height, Rectangle red)
		{
			Bitmap image = new Bitmap(width, height);
			using (Graphics g = Graphics.FromImage(image))
			{
				g.Clear(Color.White);
				g.FillRectangle(Brushes.Red, red);
			}
			return image;
		}

		[Fact]
		public void FiltersFlipsAndTurnsComeFromTheToolbarMenus()
		{
			// The left half, x 0 to 39, is red and the right half white, on an 80 by 80 image.
			using (EditorDriver d = new EditorDriver(new Editor(Picture(80, 80, new Rectangle(0, 0, 40, 80)), 80, 80)))
			{
				d.PickFromDropDown("Filters", "Inverse");
				// Inverse turns red into cyan and white into black.
				Assert.Equal(Color.Cyan.ToArgb(), d.Pixel(10, 40).ToArgb());
				Assert.Equal(Color.Black.ToArgb(), d.Pixel(60, 40).ToArgb());

				d.PickFromDropDown("Rotate", "Flip Horizontal");
				Assert.Equal(Color.Black.ToArgb(), d.Pixel(10, 40).ToArgb());
				Assert.Equal(Color.Cyan.ToArgb(), d.Pixel(60, 40).ToArgb());

				// Turning right carries the left half to the top, so black is at the top and cyan
				// at the bottom.
				d.PickFromDropDown("Rotate", "Rotate Right");
				Assert.Equal(Color.Black.ToArgb(), d.Pixel(40, 10).ToArgb());
				Assert.Equal(Color.Cyan.ToArgb(), d.Pixel(40, 70).ToArgb());

				// The pen still paints on the turned image.
				((PaintTool)d.Win.GetTool(ToolType.Draw)).Color = Color.Yellow;
				d.Drag(new Point(5, 20), new Point(75, 20));
				Assert.Equal(Color.Yellow.ToArgb(), d.Pixel(40, 20).ToArgb());

				// Each step is an undo point of its own.
				d.Press(Keys.Control | Keys.Z);
				d.Press(Keys.Control | Keys.Z);
				d.Press(Keys.Control | Keys.Z);
				Assert.Equal(Color.Cyan.ToArgb(), d.Pixel(10, 40).ToArgb());
				d.Press(Keys.Control | Keys.Z);
				Assert.Equal(Red, d.Pixel(10, 40).ToArgb());
			}
		}

		[Fact]
		public void ACopiedSelectionIsDraggedAndLeftWhereItIsDropped()
		{
			using (EditorDriver d = new EditorDriver(new Editor(Picture(120, 80, new Rectangle(10, 10, 20, 20)), 120, 80)))
			{
				d.Type('m');
				// The marquee from 5,5 to 35,35 encloses the red square at 10,10 to 29,29.
				d.Drag(new Point(5, 5), new Point(35, 35));
				d.ClickButton("Cut");
				Assert.Equal(0, d.Pixel(20, 20).A);

				// Paste after a cut gives the lifted pixels back as a selection, which a drag
				// moves and another tool drops.
				d.ClickButton("Paste");
				// The drag starts inside the pasted selection at (20,20) and ends 60 right and 20
				// down, so the square's middle lands at (80,40).
				d.Drag(new Point(20, 20), new Point(60, 30), new Point(80, 40));
				d.Type('p');
				Assert.Equal(Red, d.Pixel(80, 40).ToArgb());
				Assert.Equal(0, d.Pixel(20, 20).A);
			}
		}

		[Fact]
		public void ChangingTheSelectionShapeLetsGoOfACopy()
		{
			using (EditorDriver d = new EditorDriver(new Editor(Picture(120, 80, new Rectangle(10, 10, 20, 20)), 120, 80)))
			{
				d.Type('m');
				d.Drag(new Point(5, 5), new Point(35, 35));
				// Copy is picked from the Cut button's drop-down.
				d.PickFromDropDown("Cut", "Copy");
				MarqueeTool marquee = (MarqueeTool)d.Win.GetTool(ToolType.Marquee);
				Assert.True(marquee.CanPaste());

				// Choosing another marquee shape discards the copy and leaves the image as it was.
				d.PickInPane<InvalidatingFreeformShapePropertyEditor>(new Point(65, 10));
				Assert.Equal(ShapeType.Ellipse, marquee.Shape);
				Assert.False(marquee.CanPaste());
				Assert.Equal(Red, d.Pixel(20, 20).ToArgb());
			}
		}

		[Fact]
		public void ZoomFollowsTheStatusBarButtonsWithinItsLimits()
		{
			using (EditorDriver d = EditorDriver.OnWhite(100, 100))
			{
				// The zoom drop-down is the first such button on the first status strip, and its
				// text shows the scale as a percentage.
				ToolStripDropDownButton zoom = d.Form.Controls.OfType<StatusStrip>().First().Items.OfType<ToolStripDropDownButton>().First();

				d.StatusItem("Actual Size").PerformClick();
				Assert.Equal(1.0f, d.Win.Scale);
				Assert.Equal("100%", zoom.Text);

				// Each step is ten percent: 100 goes up to 110, then two steps down reach 90.
				d.StatusItem("Increase Zoom").PerformClick();
				Assert.Equal("110%", zoom.Text);
				d.StatusItem("Decrease Zoom").PerformClick();
				d.StatusItem("Decrease Zoom").PerformClick();
				Assert.Equal("90%", zoom.Text);

				// From 1000%, a further increase leaves the scale at 10.0.
				zoom.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "1000").PerformClick();
				d.StatusItem("Increase Zoom").PerformClick();
				Assert.Equal(10.0f, d.Win.Scale);
				Assert.Equal("1000%", zoom.Text);
			}
		}

		/// <summary>
		/// A vector image of a red square on nothing: header, a solid brush, a polygon, the end.
		/// </summary>
		private static void WriteEmf(string path)
		{
			// The body goes to memory first, so its byte count can go into the header, which is
			// written ahead of it in the file.
			MemoryStream body = new MemoryStream();
			BinaryWriter w = new BinaryWriter(body);
			w.Write(39); w.Write(24); w.Write(1); w.Write(0); w.Write(0x000000FF); w.Write(0);
			w.Write(37); w.Write(12); w.Write(1);
			w.Write(86); w.Write(44); w.Write(10); w.Write(10); w.Write(90); w.Write(70); w.Write(4);
			foreach (short v in new short[] { 10, 10, 90, 10, 90, 70, 10, 70 })
				w.Write(v);
			w.Write(14); w.Write(20); w.Write(0); w.Write(16); w.Write(20);
			w.Flush();

			using (BinaryWriter f = new BinaryWriter(File.Create(path)))
			{
				f.Write(1); f.Write(88);
				foreach (int v in new[] { 0, 0, 99, 79, 0, 0, 2646, 2090, 0x464D4520, 0x10000, 88 + (int)body.Length, 5 })
					f.Write(v);
				f.Write((short)2); f.Write((short)0);
				foreach (int v in new[] { 0, 0, 0, 1024, 768, 271, 203 })
					f.Write(v);
				f.Write(body.ToArray());
			}
		}

		[Fact]
		public void AVectorImageFileOpensAsItsPicture()
		{
			// A GUID in the name keeps repeated or parallel runs from sharing a file, and finally
			// deletes the file even when an assert fails.
			string path = Path.Combine(Path.GetTempPath(), "symed-" + Guid.NewGuid().ToString("N") + ".emf");
			WriteEmf(path);
			try
			{
				using (EditorDriver d = new EditorDriver(new Editor(path, 100, 80)))
				{
					Assert.Equal(Red, d.Pixel(50, 40).ToArgb());
					// Outside the square nothing is drawn, so the corner is transparent rather
					// than white.
					Assert.Equal(0, d.Pixel(2, 2).A);
				}
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
