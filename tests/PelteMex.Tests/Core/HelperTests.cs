/*
 * Checks small helpers of the core in isolation, mostly by round trips: a value is converted or
 * written as text, read back and compared with what went in. Two tests wait on other threads, each
 * with a time limit, one through an event set by a callback and one by polling a flag.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using PelteMex.Core;
using PelteMex.WinControls;
using Xunit;

namespace PelteMex.Tests.Core
{
	public class HelperTests
	{
		[Fact]
		public void UnitsConvertThroughPixelsAndSurviveText()
		{
			Unit inch = new Unit(1, UnitType.Inches);
			Assert.Equal(2.54, inch.To(UnitType.Centimeters).Value, 3);
			// Casting a Unit to double gives pixels, here 96 for one inch, and adding zero
			// millimetres leaves the sum unchanged.
			Assert.Equal(96.0, (double)(inch + new Unit(0, UnitType.Millimeters)), 6);

			// 25.4 mm written as text and read back keeps millimetres as its unit and still equals
			// one inch; text with three parts separated by semicolons yields null.
			Unit back = TextConverter.Unit(TextConverter.ToString(new Unit(25.4, UnitType.Millimeters)));
			Assert.Equal(UnitType.Millimeters, back.UnitType);
			Assert.Equal(1.0, back.To(UnitType.Inches).Value, 3);
			Assert.Null(TextConverter.Unit("2;3;4"));
		}

		[Fact]
		public void AFontSizeWithAFractionSurvivesText()
		{
			// The size is read back truncated, as 8.25 is written for the usual interface font.
			using (Font font = new Font(FontFamily.GenericSansSerif, 8.25f))
				Assert.Equal(8f, TextConverter.Font(TextConverter.ToString(font)).Size);
		}

		[Fact]
		public void APageSizeIsFoundInEitherOrientation()
		{
			bool flipped;
			// 794 by 1123 pixels is found as A4 with flipped set; 17 by 17 matches no size and
			// yields null.
			PageSize a4 = PageSize.FindDefault(794, 1123, out flipped);
			Assert.StartsWith("A4", a4.Name);
			Assert.True(flipped);
			Assert.Null(PageSize.FindDefault(17, 17, out flipped));
			Assert.Equal(a4.Name, TextConverter.PageSize(TextConverter.ToString(a4)).Name);
		}

		[Fact]
		public void NamesAreCheckedByTheirKind()
		{
			string error;
			Assert.True(NameValidator.NameIsValid(NameValidator.Type.FuncOrVar, "score_2"));
			Assert.False(NameValidator.NameIsValid(NameValidator.Type.Object, "   "));
			// The overload with an error string names the kind given, here apple, in its message.
			Assert.False(NameValidator.NameIsValid(NameValidator.Type.Object, "", "apple", out error));
			Assert.Equal("An apple name cannot be blank.", error);

			// a location: rooted on Windows as ever, or on this host at "/"
			foreach (string taken in new[] { @"C:\Users\Ann\Fruit.bpf", @"c:\", @"\\server\share\Fruit.bpf", "/home/ann/New Project.bpf" })
				Assert.True(NameValidator.NameIsValid(NameValidator.Type.Path, taken), taken);
			// Refused: a bare file name, a drive alone, drive-relative and root-relative paths, a
			// colon or forward slash after the root, wildcard and pipe characters, and blank text.
			foreach (string refused in new[] { @"Fruit.bpf", @"C:", @"C:Fruit", @"\Fruit", @"C:\a:b", @"C:\a/b", @"C:\Fr*it", @"\\server\a|b", "/home/Fr?it", "   " })
				Assert.False(NameValidator.NameIsValid(NameValidator.Type.Path, refused), refused);
		}

		[Fact]
		public void ColoursRoundTripThroughHueSaturationLightness()
		{
			Color orange = Color.FromArgb(200, 255, 128, 0);
			ColorHSL hsl = new ColorHSL(orange);
			// For 255, 128, 0 the hue is 60 × 128 / 255 ≈ 30.1, which rounds to 30 at zero decimal
			// places; comparing ToArgb also checks that alpha 200 survives.
			Assert.Equal(30f, hsl.H, 0);
			Assert.Equal(orange.ToArgb(), hsl.ToColor().ToArgb());
		}

		/// <summary>
		/// A point value bounded by 0 and 100 on both axes; AnimatableDone records the result and
		/// sets Done so the test can wait for the end.
		/// </summary>
		class Slider : IAnimatable
		{
			public Point AnimatableValue { get; set; }
			public Point AnimatableMinValue { get { return new Point(0, 0); } }
			public Point AnimatableMaxValue { get { return new Point(100, 100); } }
			public AnimResult? Result;
			public ManualResetEvent Done = new ManualResetEvent(false);
			public void AnimatableDone(AnimResult result, object tag) { Result = result; Done.Set(); }
		}

		[Fact]
		public void AnAnimationMovesTheValueToItsGoalWithinItsExtent()
		{
			SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
			Slider slider = new Slider();
			using (Dragimator animator = new Dragimator(slider))
			{
				// The goal's Y of 150 lies past the maximum 100, so the value ends at (80, 100).
				Assert.True(animator.AnimateTo(new Point(80, 150), 0.2f, AnimFlag.Normal));
				Assert.True(slider.Done.WaitOne(3000));
			}
			Assert.Equal(AnimResult.Done, slider.Result);
			Assert.Equal(new Point(80, 100), slider.AnimatableValue);
		}

		[Fact]
		public void ACursorIsMadeFromAnImage()
		{
			using (Bitmap arrow = new Bitmap(16, 16))
			using (CustomCursor cursor = new CustomCursor())
			{
				// The pixel is set at the hot spot later passed to Create.
				arrow.SetPixel(3, 5, Color.Black);
				cursor.Create(arrow, 3, 5);
				Assert.NotSame(System.Windows.Forms.Cursors.Default, cursor.Cursor);
				Assert.Equal(new Size(16, 16), cursor.Cursor.Size);
			}
		}

		[Fact]
		public void MetafilesAreToldApartByTheirHeaders()
		{
			byte[] classic = new byte[18];
			classic[0] = 1;
			classic[2] = 9;
			// Byte 5 is the high byte of the little-endian version word at offsets 4 and 5, so the
			// version reads 0x300.
			classic[5] = 3;
			Assert.True(MetafileHelper.IsClassicMetafile(classic));
			Assert.Equal(0x300, MetafileHelper.GetClassicMetafileHeader(classic).mtVersion);
			Assert.False(MetafileHelper.IsEnhancedMetafile(classic));

			byte[] enhanced = new byte[88];
			enhanced[0] = 1;
			// An enhanced metafile is known by the " EMF" signature at offset 40 of its header
			// record.
			System.Text.Encoding.ASCII.GetBytes(" EMF").CopyTo(enhanced, 40);
			Assert.True(MetafileHelper.IsEnhancedMetafile(enhanced));
			Assert.False(MetafileHelper.IsClassicMetafile(enhanced));
		}

		[Fact]
		public void AnElementIsWrittenWithItsAttributePairs()
		{
			System.Text.StringBuilder xml = new System.Text.StringBuilder();
			using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(xml, new System.Xml.XmlWriterSettings { OmitXmlDeclaration = true }))
				XmlHelper.WriteElement(writer, "size", "width", "3", "height", "4");
			Assert.Equal("<size width=\"3\" height=\"4\" />", xml.ToString());
		}

		class Count : Task
		{
			/// <summary>
			/// Static, so the runs of both instances add to one count, incremented atomically as
			/// the tasks run off the test thread.
			/// </summary>
			public static int Runs;
			public override void DoTask() { Interlocked.Increment(ref Runs); }
		}

		[Fact]
		public void AWorkerRunsItsTasksOffTheCallingThread()
		{
			ThreadedTaskWorker worker = new ThreadedTaskWorker(new List<Task> { new Count(), new Count() }, ThreadPriority.Normal, 0);
			worker.Start();
			// Finished is polled every 10 ms for at most three seconds.
			for (int i = 0; i < 300 && !worker.Finished; i++)
				Thread.Sleep(10);
			Assert.True(worker.Finished);
			Assert.Equal(2, Count.Runs);
		}
	}
}
