/*
 * Checks the theme model directly, with no started program. It covers built-in themes and their
 * previews, drawing a themed button into an AtomDC bitmap, colour shades, style sets, inheritance
 * between ThemeProp objects, and saving and loading a style as XML. It also covers fallbacks for
 * unknown ids, the style picker, and the drawing of every shape. Themed is a minimal IThemeable
 * whose ThemePropHelper holds its theme and style id and calls ThemePropUpdated back; Themed
 * counts those calls. Draw paints onto magenta, so a pixel a theme leaves untouched cannot pass
 * for the white, black or red a check expects.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using PelteMex.AtlasTheme;
using PelteMex.Core;
using PelteMex.Themes;
using Xunit;

namespace PelteMex.Tests.Themes
{
	public class ThemeTests
	{
		/// <summary>An object drawn through a theme, as the page objects are.</summary>
		private class Themed : IThemeable
		{
			/// <summary>
			/// Built in the constructor with this object as its owner; Theme and SubClassId read
			/// and write through it.
			/// </summary>
			public ThemePropHelper Props;
			/// <summary>
			/// Counts ThemePropUpdated calls, so a check can tell that a style change reached the
			/// owner.
			/// </summary>
			public int Updates;
			public Theme Theme { get { return Props.Theme; } }
			public Theme.Class ClassType { get { return Theme.Class.Button; } }
			public ThemeSubClassIdRef SubClassId { get { return Props.SubClassId; } set { Props.SubClassId = value; } }
			public void ThemePropUpdated() { Updates++; }

			public Themed(Theme theme, ThemeSubClassId id)
			{
				Props = new ThemePropHelper(this, theme, Theme.Class.Button, id);
			}
		}

		/// <summary>
		/// Each call uses a fresh 100 by 60 DC cleared to magenta and returns its bitmap; callers
		/// read pixels at 50,30 for the face and 50,1 for the top border.
		/// </summary>
		private static Bitmap Draw(Action<AtomDC, Rectangle> draw)
		{
			AtomDC dc = new AtomDC();
			dc.Create(null, new Size(100, 60));
			dc.Graphics.Clear(Color.Magenta);
			draw(dc, new Rectangle(0, 0, 100, 60));
			return dc.GetBitmap();
		}

		/// <summary>
		/// In BmsDfltTheme's button class this id resolves to the style named Rectangle Button, as
		/// the tests below assert.
		/// </summary>
		private static readonly ThemeSubClassId RectangleButton = new ThemeSubClassId(ThemeSubClassGroup.User, 100, 0);

		[Fact]
		public void BuiltInThemesRegisterUnderTheirOwnIdsAndPreviewTheirAccents()
		{
			// The themes InitApp registers, in its order; it adds them to a dictionary by UniqueID.
			Theme[] themes = { new BmsDfltTheme(null), new BmsPrimaryTheme(null), new BmsBlackAndWhiteTheme(null),
				new BmsHighcontrastTheme(null), new WindowsTheme(null), new VividTheme(null), new SystemPagesTheme(null), new CompassTheme(null), new FlatTheme(null) };
			// Dictionary.Add throws on a repeated key, so two built-in themes sharing a UniqueID
			// fail here.
			Dictionary<Guid, Theme> byId = new Dictionary<Guid, Theme>();
			foreach (Theme theme in themes)
			{
				byId.Add(theme.UniqueID, theme);
				// Each theme must have a name, window and button classes, and a 64 by 48 preview.
				Assert.NotEmpty(theme.FriendlyName);
				Assert.NotNull(theme.Classes[Theme.Class.Window]);
				Assert.NotNull(theme.Classes[Theme.Class.Button]);
				Assert.Equal(new Size(64, 48), theme.Preview.Size);
			}

			// The first swatch under the preview's button is the first accent colour.
			Bitmap preview = (Bitmap)themes[0].Preview;
			Assert.Equal(themes[0].Colors[(int)AtlasThemeColor.Accent1].Color.ToArgb(), preview.GetPixel(5, 38).ToArgb());
		}

		[Fact]
		public void AThemedButtonDrawsItsStyleAndItsOwnOverrides()
		{
			Themed button = new Themed(new BmsDfltTheme(null), RectangleButton);
			Assert.Equal("Rectangle Button", button.SubClassId.SubClass.Name);

			Bitmap normal = Draw((dc, r) => button.Props.Draw(dc, r, ControlState.Normal));
			Assert.Equal(Color.White.ToArgb(), normal.GetPixel(50, 30).ToArgb());
			Assert.Equal(Color.Black.ToArgb(), normal.GetPixel(50, 1).ToArgb());

			// Hover darkens a near-white face by a tenth of lightness.
			Bitmap hover = Draw((dc, r) => button.Props.Draw(dc, r, ControlState.Hover));
			// Worked: white's lightness of 1.0, less a tenth, gives 0.9, and 255 times 0.9 is
			// 229.5, which must come back as 229 on each channel.
			Assert.Equal(Color.FromArgb(229, 229, 229).ToArgb(), hover.GetPixel(50, 30).ToArgb());

			int updates = button.Updates;
			// The call must notify the owner, so Updates grows, and must replace the style's white
			// face and black border with the red face and blue border checked below.
			button.Props.QuickStyle(ShapeType.Rectangle, Color.Red, Color.Blue, 2, ThemeGradient.None, Color.Red);
			Assert.True(button.Updates > updates);
			Bitmap styled = Draw((dc, r) => button.Props.Draw(dc, r, ControlState.Normal));
			Assert.Equal(Color.Red.ToArgb(), styled.GetPixel(50, 30).ToArgb());
			Assert.Equal(Color.Blue.ToArgb(), styled.GetPixel(50, 1).ToArgb());
		}
	
		[Fact]
		public void AColourGetsLighterShadesFirstThenDarkerAndEdgeColoursGoOneWay()
		{
			ThemeColor mid = new ThemeColor("Accent1", Color.FromArgb(79, 129, 189));
			// Count includes the base colour at index 0 as well as the seven variations.
			Assert.Equal(8, mid.Count);
			int[] perc = new int[mid.Variations.Count];
			for (int i = 0; i < perc.Length; i++)
				perc[i] = mid.Variations[i].PercChange;
			Assert.Equal(new[] { 80, 60, 40, 20, -20, -40, -60 }, perc);
			// Index 1, at 80 percent lighter, is brighter than index 4, at 20 percent lighter;
			// index 5, at 20 percent darker, is darker than the base.
			Assert.True(mid[1].GetBrightness() > mid[4].GetBrightness());
			Assert.True(mid[5].GetBrightness() < mid.Color.GetBrightness());
			// Index 0 and indices past the shades give the base colour.
			Assert.Equal(mid.Color, mid[0]);
			Assert.Equal(mid.Color, mid[99]);

			ThemeColor black = new ThemeColor("Text1", Color.Black);
			ThemeColor white = new ThemeColor("Background1", Color.White);
			// Black cannot get darker and white cannot get lighter, so all seven of their
			// variations go one way.
			for (int i = 0; i < 7; i++)
			{
				Assert.True(black.Variations[i].PercChange > 0);
				Assert.True(white.Variations[i].PercChange < 0);
			}
		}

		[Fact]
		public void StyleSetsMakeOneStylePerAccentAndSetupAndTheirObjectsResolveTheAccent()
		{
			BmsDfltTheme theme = new BmsDfltTheme(null);
			Assert.Equal(4, theme.PropertyGroups.Count);
			// The third property of the second group is the colored-fill style made for colour 6.
			Theme.Property colored = theme.PropertyGroups[1].Properties[2];
			Assert.Equal(6, theme.PropertyGroups[1].Properties.Count);
			Assert.Equal(theme.Colors[6].Name + " - Colored Fill", colored.Name);
			// Indexed colours move to the accent and keep their shade.
			Assert.Equal(6, colored.ThemeProp.BgGradientColor.ColorIdx);
			Assert.Equal(4, colored.ThemeProp.BgGradientColor.ColorSubIdx);

			// "White Face" keeps its fixed white face and takes the accent for its border.
			Themed button = new Themed(theme, new ThemeSubClassId(ThemeSubClassGroup.Generic, 2, 2));
			Assert.Equal(theme.Colors[6].Name + " - White Face", button.SubClassId.SubClass.Name);
			// The style gives shape RoundedRect2, a white face at the centre, and a top border in
			// colour 6 at index 0, its base.
			Assert.Equal(ShapeType.RoundedRect2, button.Props.GetShape(null));
			Bitmap drawn = Draw((dc, r) => button.Props.Draw(dc, r, ControlState.Normal));
			Assert.Equal(Color.White.ToArgb(), drawn.GetPixel(50, 30).ToArgb());
			Assert.Equal(theme.Colors[6][0].ToArgb(), drawn.GetPixel(50, 1).ToArgb());

			// Fixed colours in a setup stay as they are.
			AtlasTheme.AtlasTheme atlas = new AtlasTheme.AtlasTheme(null);
			Assert.Equal(Color.White, atlas.PropertyGroups[0].Properties[3].ThemeProp.BgColor.Color);
			Assert.Equal(7, atlas.PropertyGroups[0].Properties[3].ThemeProp.BorderColor.ColorIdx);
		}

		[Fact]
		public void UnsetValuesFollowTheParentAndOverridesWinOnlyWhenSet()
		{
			Theme theme = new BmsDfltTheme(null);
			ThemeProp parent = new ThemeProp(theme);
			parent.BorderWidth = 5;
			parent.BgColor = new ThemeColorRef(null, 4, 0);
			ThemeProp child = new ThemeProp(theme);
			// Once attached, the child reads any value it has not set from the parent: here a
			// border width of 5 and colour 4 as its background.
			parent.Attach(child);
			Assert.Equal(5, child.GetBorderWidth(null));
			Assert.Equal(theme.Colors[4].Color, child.BgColor.CurVal);

			child.BorderWidth = 2;
			child.FontColor = Color.Red;
			Assert.Equal(2, child.GetBorderWidth(null));
			// Asked with the child passed in, the parent returns the child's override of 2; after
			// Reset it falls back to its own 5.
			Assert.Equal(2, parent.GetBorderWidth(child));
			child.Reset();
			Assert.Equal(5, parent.GetBorderWidth(child));
			// After the reset neither sets a font colour: the theme's default text colour applies.
			Assert.Equal(theme.FontColor, parent.GetFontColor(child));
		}

		[Fact]
		public void AnObjectsStyleIsSavedAndLoadedWithOnlyTheValuesItSets()
		{
			Theme theme = new VividTheme(null);
			Themed saved = new Themed(theme, RectangleButton);
			saved.Props.QuickStyle(ShapeType.Capsule, Color.Red, Color.Blue, 3, ThemeGradient.Down, Color.Yellow);

			StringWriter text = new StringWriter();
			using (XmlWriter writer = XmlWriter.Create(text))
				saved.Props.Save(writer);
			// Values the style never set, such as font size, are left out of the XML.
			Assert.DoesNotContain("FontSz", text.ToString());

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(text.ToString());
			Themed loaded = new Themed(theme, RectangleButton);
			loaded.Props.Load(doc.DocumentElement);
			Assert.Equal(ThemeSubClassGroup.Generic, loaded.SubClassId.SubClassId.Group);
			Assert.Equal(ShapeType.Capsule, loaded.Props.GetShape(null));
			Assert.Equal(Color.Red.ToArgb(), loaded.Props.GetBgColor(null).ToArgb());
			Assert.Equal(3, loaded.Props.GetBorderWidth(null));
			Assert.Equal(ThemeGradient.Down, loaded.Props.GetBgGradient(null));
		}

		[Fact]
		public void LookupsFallBackInsteadOfFailing()
		{
			Theme theme = new BmsDfltTheme(null);
			ThemeClass buttons = theme.Classes[Theme.Class.Button];
			// An unknown second index on a known id, 100 and 42, falls back to that id's style; an
			// unknown id, 7, gives the default subclass; the All class has no entry at all.
			Assert.Equal("Rectangle Button", buttons.GetSubClass(new ThemeSubClassId(ThemeSubClassGroup.User, 100, 42)).Name);
			Assert.IsType<ThemeClass.DfltSubClass>(buttons.GetSubClass(new ThemeSubClassId(ThemeSubClassGroup.User, 7, 0)));
			Assert.Null(theme.Classes[Theme.Class.All]);

			Assert.Equal(ShapeType.Capsule, (ShapeType)theme.Shapes.FindIdx("capsule"));
			// FindIdx returns -1 for an unknown name rather than throwing.
			Assert.Equal(-1, theme.Shapes.FindIdx("no such shape"));

			// An out-of-range style set index is turned back to 0.
			theme.CurStyleSet = 5;
			Assert.Equal(0, theme.CurStyleSet);
		}

		/// <summary>The style picker of the theme editors, clicked as a user would.</summary>
		private class Picker : PelteMex.ThemeEditors.ThemeSubClassPicker
		{
			public Picker(Graphics g, Theme theme, ThemeClass themeClass, ThemeSubClassGroup[] groups) : base(g, theme, themeClass, groups) { }

			/// <summary>
			/// Picker derives from the style picker only to reach these protected handlers. The
			/// move comes first, so the pointer is over the item when the button is released.
			/// </summary>
			public void ClickAt(int x, int y)
			{
				OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
				OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
			}
		}

		[Fact]
		public void TheStylePickerShowsAClassesStylesAndHandsBackTheOneClicked()
		{
			Theme theme = new BmsDfltTheme(null);
			Themed button = new Themed(theme, RectangleButton);
			using (Form form = new Form())
			using (Graphics g = form.CreateGraphics())
			{
				Picker picker = new Picker(g, theme, theme.Classes[Theme.Class.Button], new[] { ThemeSubClassGroup.User });
				form.Controls.Add(picker);
				// The callback hands the clicked id to the button, which is how the picker's
				// choice reaches the object.
				picker.ItemSelected += id => button.SubClassId = id;
				// Six previews of 40 pixels, 4 apart, as many to a row as fit in 200 pixels.
				Assert.Equal(new Size(200, 88), picker.Size);
				// (60,20) falls in the second preview of the top row, which must be the style
				// named Rounded Button 1.
				picker.ClickAt(60, 20);
			}
			Assert.Equal("Rounded Button 1", button.SubClassId.SubClass.Name);
			Assert.Equal(ShapeType.RoundedRect1, button.Props.GetShape(null));
		}

		[Fact]
		public void EveryShapeFillsWithinItsRectAndKeepsItsContentInside()
		{
			Theme theme = new BmsDfltTheme(null);
			Rectangle rect = new Rectangle(10, 10, 80, 40);
			// Every ShapeType value is drawn, so a shape added to the enum is covered without
			// changing this loop.
			foreach (ShapeType shape in Enum.GetValues(typeof(ShapeType)))
			{
				ThemeProp props = new ThemeProp(theme);
				props.Shape = shape;
				props.BgColor = Color.Red;
				props.BorderColor = Color.Blue;
				props.BorderWidth = 2;
				// The lambda ignores the r it is given and draws into rect, 10,10 to 90,50, which
				// leaves a margin on the 100 by 60 bitmap where spill would show.
				Bitmap drawn = Draw((dc, r) => ThemeHelper.DrawThemeShape(dc, rect, props, null, ControlState.Normal));

				int red = 0;
				for (int x = 0; x < drawn.Width; x++)
					for (int y = 0; y < drawn.Height; y++)
					{
						if (drawn.GetPixel(x, y).ToArgb() != Color.Red.ToArgb())
							continue;
						red++;
						// Inflating by one lets a fill reach one pixel past each edge before it
						// counts as outside.
						Assert.True(Rectangle.Inflate(rect, 1, 1).Contains(x, y), shape + " fills outside its rect at " + x + "," + y);
					}
				Assert.True(red > 0, shape + " fills nothing");
				// A frame may offer no content at all.
				Rectangle client = ThemeHelper.GetRect(ThemeRect.Client, rect, props, null);
				Assert.True(client.IsEmpty || rect.Contains(client), shape + " content rect");
			}
		}
	}
}
