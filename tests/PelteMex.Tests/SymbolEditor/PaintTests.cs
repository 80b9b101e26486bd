/*
 * Each test opens the symbol editor on an image through EditorDriver, sets a tool's properties
 * directly on the object GetTool returns, works the window with simulated mouse, keys, toolbar
 * buttons and menu items, and then reads pixels from the editor's composite bitmap. A typed letter
 * picks the tool before the drag or click that uses it. One test calls FloodFill directly on a
 * bitmap, with no window. Every driver is disposed by its using block, so each window is gone
 * before the next test opens another.
 */
using System.Drawing;
using System.Windows.Forms;
using PelteMex.WinControls;
using SymbolEditor;
using Xunit;
using ZenreNix.SliderBar;

namespace PelteMex.Tests.SymbolEditor
{
	/// <summary>
	/// Painting a symbol image with the pen, fill, erase and shape tools, and undo.
	/// </summary>
	public class PaintTests
	{
		/// <summary>
		/// Kept as an ARGB integer because pixels are compared through ToArgb: Color's own equality
		/// also compares whether a colour is named, so a pixel read back as white would not equal
		/// Color.White.
		/// </summary>
		private static readonly int White = Color.White.ToArgb();

		/// <summary>
		/// Makes two white areas parted by a black bar 10 pixels wide; for a width of 100 the bar
		/// covers x 45 to 54, and for 40 it covers x 15 to 24.
		/// </summary>
		private static Bitmap SplitByABlackBar(int width, int height)
		{
			Bitmap image = new Bitmap(width, height);
			using (Graphics g = Graphics.FromImage(image))
			{
				g.Clear(Color.White);
				g.FillRectangle(Brushes.Black, width / 2 - 5, 0, 10, height);
			}
			return image;
		}

		[Fact]
		public void AStrokeGoesIntoTheSavedImageAndUndoTakesItBack()
		{
			using (EditorDriver d = EditorDriver.OnWhite(120, 80))
			{
				((PaintTool)d.Win.GetTool(ToolType.Draw)).Color = Color.Blue;
				// The stroke runs along y 40, so (60, 40) lies on it and (60, 5) is far off it.
				d.Drag(new Point(20, 40), new Point(60, 40), new Point(100, 40));
				Assert.Equal(Color.Blue.ToArgb(), d.Pixel(60, 40).ToArgb());
				Assert.Equal(White, d.Pixel(60, 5).ToArgb());

				d.MenuItem("&Edit", "Undo").PerformClick();
				Assert.Equal(White, d.Pixel(60, 40).ToArgb());
				d.MenuItem("&Edit", "Redo").PerformClick();
				Assert.Equal(Color.Blue.ToArgb(), d.Pixel(60, 40).ToArgb());

				d.ClickButton("Save as New Symbol");
				Assert.Equal(DialogResult.OK, d.Form.DialogResult);
				Assert.Equal(Color.Blue.ToArgb(), d.Pixel(60, 40).ToArgb());
			}
		}

		[Fact]
		public void TheWindowTellsItsThreeExitsApart()
		{
			using (EditorDriver d = EditorDriver.OnWhite(40, 40))
			{
				d.MenuItem("&File", "Save and Edit Properties").PerformClick();
				Assert.Equal(DialogResult.Yes, d.Form.DialogResult);
			}
			using (EditorDriver d = EditorDriver.OnWhite(40, 40))
			{
				d.ClickButton("Cancel");
				Assert.Equal(DialogResult.Cancel, d.Form.DialogResult);
			}
		}

		[Fact]
		public void FillStopsAtOtherColoursUnlessNotContinuous()
		{
			// Clicking at (10, 30) lands in the white area left of the bar, which covers x 45 to
			// 54.
			using (EditorDriver d = new EditorDriver(new global::SymbolEditor.SymbolEditor(SplitByABlackBar(100, 60), 100, 60)))
			{
				d.Type('f');
				Assert.Equal(ToolType.Fill, d.Win.CurrentTool);
				Assert.True(d.Button("Fill").Checked);
				FillTool fill = (FillTool)d.Win.GetTool(ToolType.Fill);
				fill.Color = Color.Red;
				fill.Continuous = true;

				d.Click(new Point(10, 30));
				Assert.Equal(Color.Red.ToArgb(), d.Pixel(20, 5).ToArgb());
				Assert.Equal(Color.Black.ToArgb(), d.Pixel(50, 30).ToArgb());
				Assert.Equal(White, d.Pixel(90, 30).ToArgb());

				// Undo first, so the second fill starts again from the white right side.
				d.MenuItem("&Edit", "Undo").PerformClick();
				fill.Continuous = false;
				d.Click(new Point(10, 30));
				Assert.Equal(Color.Red.ToArgb(), d.Pixel(90, 30).ToArgb());
				Assert.Equal(Color.Black.ToArgb(), d.Pixel(50, 30).ToArgb());
			}
		}

		[Fact]
		public void AFillClippedToARectanglePaintsNothingOutsideIt()
		{
			foreach (bool continuous in new[] { true, false })
			{
				Bitmap image = SplitByABlackBar(40, 20);
				// The clip rectangle covers x 2 to 11 and y 5 to 14, and the seed (5, 8) lies
				// inside it. (11, 14) is its last pixel, while (12, 8), (5, 15) and (1, 8) lie
				// just outside on the right, below and left. The loop checks both fill modes.
				new FloodFill().Fill(image, new Rectangle(2, 5, 10, 10), 5, 8, Color.Red, continuous);
				Assert.Equal(Color.Red.ToArgb(), image.GetPixel(11, 14).ToArgb());
				Assert.Equal(White, image.GetPixel(12, 8).ToArgb());
				Assert.Equal(White, image.GetPixel(5, 15).ToArgb());
				Assert.Equal(White, image.GetPixel(1, 8).ToArgb());
			}
		}

		[Fact]
		public void ErasingLeavesTheImageClear()
		{
			using (EditorDriver d = new EditorDriver(new global::SymbolEditor.SymbolEditor(SplitByABlackBar(100, 60), 100, 60)))
			{
				d.Type('e');
				d.Drag(new Point(10, 30), new Point(30, 30));
				// Erased pixels keep an alpha of 0 rather than turning white.
				Assert.Equal(0, d.Pixel(20, 30).A);
				Assert.Equal(White, d.Pixel(20, 5).ToArgb());

				// The fill eraser clears the bar it is clicked on, and nothing beyond it.
				d.Type('F');
				d.Click(new Point(50, 5));
				Assert.Equal(0, d.Pixel(50, 50).A);
				Assert.Equal(White, d.Pixel(80, 50).ToArgb());
			}
		}

		[Fact]
		public void AHalfStrengthFillEraseFadesAFrameEvenly()
		{
			// A black border 10 pixels wide around a white rectangle spanning x 10 to 89 and y 10
			// to 49.
			Bitmap frame = new Bitmap(100, 60);
			using (Graphics g = Graphics.FromImage(frame))
			{
				g.Clear(Color.Black);
				g.FillRectangle(Brushes.White, 10, 10, 80, 40);
			}
			using (EditorDriver d = new EditorDriver(new global::SymbolEditor.SymbolEditor(frame, 100, 60)))
			{
				d.Type('F');
				((FillEraseTool)d.Win.GetTool(ToolType.FillErase)).Strength = 128;
				d.Click(new Point(50, 5));
				// Strength 128 leaves an alpha of 255 - 128 = 127. (50, 55) and (5, 30) lie on
				// different sides of the border, so the whole connected border fades, not just the
				// clicked spot.
				Assert.Equal(127, d.Pixel(50, 55).A);
				Assert.Equal(127, d.Pixel(5, 30).A);
				Assert.Equal(White, d.Pixel(50, 30).ToArgb());
			}
		}

		[Fact]
		public void TheEraserAtTheLeftEdgeClearsTheEdge()
		{
			using (EditorDriver d = EditorDriver.OnWhite(100, 60))
			{
				d.Type('e');
				((EraseTool)d.Win.GetTool(ToolType.Erase)).BrushType = BrushMngr.Type.Square_10;
				// The 10-pixel brush centred at x 1 reaches past the left edge; the pixel at x 0
				// must still be cleared, and x 8 lies beyond the brush.
				d.Click(new Point(1, 30));
				Assert.Equal(0, d.Pixel(0, 30).A);
				Assert.Equal(White, d.Pixel(8, 30).ToArgb());
			}
		}

		[Fact]
		public void ShapesAreFilledInTheirOutline()
		{
			using (EditorDriver d = EditorDriver.OnWhite(120, 80))
			{
				d.Type('s');
				PaintShapeTool shape = (PaintShapeTool)d.Win.GetTool(ToolType.Shape);
				shape.Color = Color.Green;
				shape.Shape = ShapeType.Ellipse;
				// The ellipse's bounds run from (10, 10) to (110, 70). Its centre (60, 40) is
				// filled, while (13, 13) sits in the corner outside the curve.
				d.Drag(new Point(10, 10), new Point(60, 40), new Point(110, 70));
				Assert.Equal(Color.Green.ToArgb(), d.Pixel(60, 40).ToArgb());
				Assert.Equal(White, d.Pixel(13, 13).ToArgb());

				shape.Shape = ShapeType.Rectangle;
				d.Drag(new Point(10, 10), new Point(30, 30));
				Assert.Equal(Color.Green.ToArgb(), d.Pixel(13, 13).ToArgb());
				Assert.Equal(White, d.Pixel(35, 13).ToArgb());

				// The shape eraser clears the inside of the outline it is dragged.
				d.Type('S');
				// The erased area spans (50, 30) to (70, 50), so (60, 25), which lies above it but
				// still inside the ellipse, stays green.
				d.Drag(new Point(50, 30), new Point(70, 50));
				Assert.Equal(0, d.Pixel(60, 40).A);
				Assert.Equal(Color.Green.ToArgb(), d.Pixel(60, 25).ToArgb());

				// A click with no drag erases nothing.
				((EraseShapeTool)d.Win.GetTool(ToolType.ShapeErase)).Shape = ShapeType.Ellipse;
				d.Click(new Point(60, 25));
				Assert.Equal(Color.Green.ToArgb(), d.Pixel(60, 25).ToArgb());
			}
		}

		[Fact]
		public void ChoosingARoundedRectangleOffersItsRadius()
		{
			using (EditorDriver d = EditorDriver.OnWhite(60, 40))
			{
				d.Type('s');
				Assert.Null(d.Part<GenericIntPropertyEditor>());

				// The radius editor exists only after the rounded rectangle is chosen in the shape
				// pane.
				d.PickInPane<InvalidatingShapePropertyEditor>(new Point(40, 10));
				Assert.Equal(ShapeType.RoundRect, ((PaintShapeTool)d.Win.GetTool(ToolType.Shape)).Shape);
				Assert.NotNull(d.Part<GenericIntPropertyEditor>());
			}
		}

		[Fact]
		public void TheRedSliderRecoloursThePen()
		{
			using (EditorDriver d = EditorDriver.OnWhite(60, 40))
			{
				PaintTool pen = (PaintTool)d.Win.GetTool(ToolType.Draw);
				pen.Color = Color.Black;
				d.Type('p');
				MACTrackBar red = d.Slider(Color.Red);
				Assert.Equal(0, red.Value);

				// Moving to the slider's last pixel gives its maximum of 255, and the pen becomes
				// pure red because the black pen's green and blue stay 0.
				d.DragSlider(red, red.Width - 1);
				Assert.Equal(255, red.Value);
				Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), pen.Color.ToArgb());
			}
		}
	}
}
