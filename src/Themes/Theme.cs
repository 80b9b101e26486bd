/*
 * Defines an abstract theme. Each theme holds one ThemeClass slot per Class value, which derived
 * themes fill, and a list of style sets, each with a color palette and property groups.
 * CurStyleSet selects which set's Colors and PropertyGroups are exposed. A private "Generic" class
 * receives one PropSubClass per property position across all sets. FinalizeSubClasses must run
 * once the sets exist; after that, every style-set switch reloads those subclasses and refreshes
 * the values of every class. Shapes load once into a static list shared by all themes, and the
 * preview bitmap is built on first read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using PelteMex.Atom;
using PelteMex.Core;

namespace PelteMex.Themes
{
	#region Classes Overridden in Themes

	public abstract class Theme
	{
		protected Theme _parent;

		protected ThemeClass[] _classArray;

		protected List<StyleSet> _styleSetList;
		/// <summary>
		/// Static, so every Theme instance shares one shape list. It is filled by whichever theme
		/// is constructed first.
		/// </summary>
		protected static List<ThemeShape> _shapeList;

		/// <summary>
		/// Index into _styleSetList, read by Colors, PropertyGroups and UpdateSubClassProps.
		/// </summary>
		protected int _curStyleSet;
		protected Guid _uniqueID;
		protected Image _previewImg;

		protected ClassCollection _classes;
		protected ThemeIndexCollection<StyleSet> _styleSets;
		protected static ShapeCollection _shapes;

		protected TextFormatting _defaultTextFormatting;

		public ClassCollection Classes { get { return _classes; } }
		public ThemeIndexCollection<ThemeColor> Colors { get { return this.StyleSets[_curStyleSet].Colors; } }
		public ThemeIndexCollection< PropertyGroup> PropertyGroups { get { return this.StyleSets[_curStyleSet].PropertyGroups; } }
		public ThemeIndexCollection<StyleSet> StyleSets { get { return _styleSets; } }
		public ShapeCollection Shapes { get { return _shapes; } }

		public int CurStyleSet
		{
			get { return _curStyleSet; }
			set
			{
				// Out-of-range values fall back to set 0. For example, 5 with three sets selects
				// 0.
				if (value < 0 || value >= _styleSetList.Count)
					value = 0;

				if (_curStyleSet != value)
				{
					_curStyleSet = value;

					// The generic subclasses receive the new set's properties first, then every
					// registered class recomputes its current values.
					UpdateSubClassProps();
					UpdateCurVal();
				}
			}
		}

		public Guid UniqueID { get { return _uniqueID; } }
		public virtual string FriendlyName { get { return ""; } }
		public virtual bool UserAccessible { get { return true; } }

		public virtual Image Preview
		{
			get
			{
				if (_previewImg == null)
					_previewImg = GeneratePreviewImage();

				return _previewImg;
			}
		}

		public virtual string FontFamily { get { return "Verdana"; } }
		public virtual int FontSize { get { return 10; } }
		public virtual Color FontColor { get { return Color.Black; } }
		public virtual Color FontBgColor { get { return Color.Transparent; } }
		public virtual FontStyle FontStyle { get { return FontStyle.Regular; } }
		public TextFormatting DefaultTextFormatting { get { return _defaultTextFormatting; } }

		/// <summary>
		/// Holds the subclasses built from style-set properties. Its Generic group is exposed as
		/// SubClassGroup, which ThemeClass.GroupCollection returns for the Generic group of any
		/// class that supports style sets.
		/// </summary>
		private PropClass _themeClass;
		internal ThemeClass.Group SubClassGroup;

		private Theme() { }
 
	 	public Theme(Theme parentTheme)
		{
			_parent = parentTheme;
			// Slots stay null until a derived theme fills them, and the loops here skip nulls.
			_classArray = new ThemeClass[(int)Class.MAX_THEME_CLASS];

			_classes = new ClassCollection(this);
			_styleSetList = new List<StyleSet>();
			_styleSets = new ThemeIndexCollection<StyleSet>(_styleSetList);
			_themeClass = new PropClass(this);

			SubClassGroup = new ThemeClass.Group(_themeClass);

			// Only the first theme constructed creates and loads the shared shapes.
			if (_shapeList == null)
			{
				_shapeList = new List<ThemeShape>();
				_shapes = new ShapeCollection(_shapeList);

				ThemeShapeLoader.LoadShapes(_shapeList);
			}

			// The font properties are virtual and read in the base constructor, so overrides run
			// before a derived constructor body and must not rely on its fields.
			_defaultTextFormatting = new TextFormatting(new FontDescr(FontFamily, FontSize, this.FontStyle), FontColor, FontBgColor);
		}

		/// <summary>
		/// An explicit color wins. Otherwise the palette index is resolved against the current
		/// style set. ColorSubIdx is 1-based into Variations, with 0 meaning the base color. A
		/// PercChange of 20 gives "Blue 20% Lighter", and -30 gives "Blue 30% Darker". With neither
		/// color nor index, the result is "Default".
		/// </summary>
		public string ColorName(ThemeColorRef clrRef)
		{
			if (clrRef.Color != null)
				return clrRef.Color.ToString();

			else if (clrRef.ColorIdx != null)
			{
				ThemeColor themeClr = Colors[(int)clrRef.ColorIdx];
				string str = themeClr.Name;
				if (clrRef.ColorSubIdx > 0)
				{
					int perc = themeClr.Variations[clrRef.ColorSubIdx - 1].PercChange;
					if (perc > 0)
						str = str + " " + perc + "% Lighter";
					else
						str = str + " " + -perc + "% Darker";
				}

				return str;
			}

			return "Default";
		}

		/// <summary>
		/// Ensures the Generic group has a subclass at every (group, property) position used by any
		/// style set, so positions added by later sets also exist. Subclasses are created without
		/// properties and displayed as groups, and UpdateSubClassProps then loads the current set
		/// into them.
		/// </summary>
		protected void FinalizeSubClasses()
		{
			ThemeClass.Group grp = _themeClass.Groups[ThemeSubClassGroup.Generic];
			ThemeClass.SubGroup subGrp = null;

			foreach (StyleSet styleSet in _styleSetList)
			{
				for (int propGroupId = 0; propGroupId < styleSet.PropertyGroups.Count; propGroupId++)
				{
					bool bCreateSubClass = false;
					PropertyGroup propGrp = styleSet.PropertyGroups[propGroupId];

					// Once a missing group or property is found, every later property of that
					// group is added as well.
					if (!bCreateSubClass && !grp.SubGroups.Exists(propGroupId))
						bCreateSubClass = true;
					else
						subGrp = grp.SubGroups[propGroupId];

					for (int propId = 0; propId < propGrp.Properties.Count; propId++)
					{
						// subGrp is only read here when the group already existed, in which case
						// the else branch above assigned it.
						if (!bCreateSubClass && !subGrp.SubClasses.Exists(propId))
							bCreateSubClass = true;

						if (bCreateSubClass)
						{                            
							Property prop = propGrp.Properties[propId];
							_themeClass.AddSubClass(new PropSubClass(_themeClass, prop.Name, new ThemeSubClassId(ThemeSubClassGroup.Generic, propGroupId, propId), null));
						}
					}
				}
			}

			UpdateSubClassProps();
		}

		/// <summary>
		/// Cascades through each class's groups, subgroups and subclasses.
		/// </summary>
		private void UpdateCurVal()
		{
			for (int i = 0; i < _classArray.Length; i++)
			{
				if (_classArray[i] != null)
					_classArray[i].UpdateCurVal();
			}
		}

		/// <summary>
		/// Copies each property of the current set into its matching PropSubClass. The cast relies
		/// on FinalizeSubClasses having created a subclass at every position.
		/// </summary>
		private void UpdateSubClassProps()
		{
			ThemeClass.Group grp = _themeClass.Groups[ThemeSubClassGroup.Generic];
			ThemeClass.SubGroup subGrp = null;

			StyleSet styleSet = StyleSets[_curStyleSet];

			for (int propGroupId = 0; propGroupId < styleSet.PropertyGroups.Count; propGroupId++)
			{
				PropertyGroup propGrp = styleSet.PropertyGroups[propGroupId];
				subGrp = grp.SubGroups[propGroupId];

				for (int propId = 0; propId < propGrp.Properties.Count; propId++)
				{
					Property property = propGrp.Properties[propId];
					((PropSubClass)subGrp.SubClasses[propId]).UpdateProp(property.Name, property.ThemeProp);
				}
			}
		}

		/// <summary>
		/// Uses the first style set's palette as the color swatches.
		/// </summary>
		protected virtual Image GeneratePreviewImage()
		{
			if (_styleSetList == null || _styleSetList[0] == null)
				return GeneratePreviewImage(null);

			Color[] colors = new Color[_styleSetList[0].Colors.Count];

			for (int i = 0; i < _styleSetList[0].Colors.Count; i++)
				colors[i] = _styleSetList[0].Colors[i].Color;

			return GeneratePreviewImage(colors);
		}

		/// <summary>
		/// Draws into a 64x48 bitmap and needs the Window and Button slots filled. The window's
		/// default subclass fills the whole bitmap. Button subclass (Generic, 0, 0) goes into the
		/// 27x27 square at (5,5), with "Aa" centered over it.
		/// </summary>
		protected Image GeneratePreviewImage(Color[] primaryColors)
		{
			Rectangle rect = new Rectangle(5, 5, 27, 27);
			// rect.Bottom is 32, so the swatch row sits at y=35.
			int Y = rect.Bottom + 3;

			Size size = new Size(8, 8);

			Bitmap bmp = new Bitmap(64, 48);
			Graphics g = Graphics.FromImage(bmp);
			g.SmoothingMode = SmoothingMode.None;
			g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;

			AtomDC dc = new AtomDC();
			dc.Create(g, new Size(64, 48));

			this._classArray[(int)Class.Window].GetSubClass(new ThemeSubClassId()).DrawPreview(
					dc, new Rectangle(0, 0, 64, 48), null, ControlState.Normal);
			this._classArray[(int)Class.Button].GetSubClass(new ThemeSubClassId(ThemeSubClassGroup.Generic, 0, 0)).DrawPreview(
					dc, rect, null, ControlState.Normal);
			
			// The AtomDC drawing reaches g first, so the border, text and swatches drawn directly
			// on g land on top.
			dc.UpdateDisplay(g);

			g.DrawRectangle(Pens.Black, new Rectangle(0, 0, 63, 47));

			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Center;
            g.DrawString("Aa", SystemFontManager.GetFont(this.FontFamily, 12f, this.FontStyle),
                    new SolidBrush(this.FontColor), rect, format);

			if (primaryColors != null)
			{
				int X = 2;

				foreach (Color clr in primaryColors)
				{
					SolidBrush brush = new SolidBrush(clr);
					g.FillRectangle(brush, new Rectangle(X, Y, size.Width, size.Height));
					brush.Dispose();

					// Swatches are 8 px wide with a 10 px step, starting at x=2. After drawing at
					// 52, X becomes 62 and 62+10 > 64 stops the loop, so at most six swatches
					// appear.
					X += size.Width + 2;

					if (X + size.Width + 2 > 64)
						break;
				}
			}

			g.Dispose();

			return bmp;
		}

		#region ClassCollection Class

		public class ClassCollection
		{
			private Theme _owner;

			private ClassCollection() { }
			internal ClassCollection(Theme theme) { _owner = theme; }

			public int Count { get { return _owner._classArray.Length; } }

			public System.Collections.IEnumerator GetEnumerator()
			{
				 return _owner._classArray.GetEnumerator();
			}

			/// <summary>
			/// Returns null for All, or for any value at or past MAX_THEME_CLASS.
			/// </summary>
			public ThemeClass this[Class themeClass]
			{
				get
				{
					if ((int)themeClass >= _owner._classArray.Length || themeClass >= Class.MAX_THEME_CLASS)
						return null;

					return _owner._classArray[(int)themeClass];
				}
			}

			/// <summary>
			/// Returns the first filled slot, in enum order, whose ObjectType equals the type or
			/// derives from it.
			/// </summary>
			public ThemeClass this[Type type]
			{
				get
				{
					foreach (ThemeClass themeClass in _owner._classArray)
					{
						if (themeClass != null && (themeClass.ObjectType == type ||
							themeClass.ObjectType.IsSubclassOf(type)))
							return themeClass;

					}

					return null;
				}
			}
		}

		#endregion

		#region ShapeCollection Class

		public class ShapeCollection
		{
			protected List<ThemeShape> _list;

			internal ShapeCollection(List<ThemeShape> list) { _list = list; }

			/// <summary>
			/// An out-of-range shape type falls back to shape 0, and an empty list yields null.
			/// </summary>
			public ThemeShape this[ShapeType shapeType]
			{
				get
				{
					int idx = (int)shapeType;

					if (idx < 0 || idx >= _list.Count)
					{
						if (_list.Count > 0)
							idx = 0;
						else
							return null;
					}

					return _list[idx];
				}
			}

			public int Count { get { return _list.Count; } }

			/// <summary>
			/// Names are compared case-insensitively, and -1 means no match.
			/// </summary>
			public int FindIdx(string shapeName)
			{

				for (int i = 0; i < this.Count; i++)
				{
					if (string.Compare(_list[i].Name, shapeName, true) == 0)
						return i;
				}

				return -1;
			}

			public ThemeShape Find(string shapeName)
			{
				for (int i = 0; i < this.Count; i++)
				{
					ThemeShape shape = _list[i];

					if (string.Compare(shape.Name, shapeName, true) == 0)
						return shape;
				}

				return null;
			}
		}

		#endregion

		#region ThemeClasses

		public enum Class
		{
			Window,
			Button,
			StateControl,
			ScrollBar,
			ListVew,
			TabControl,
			Edit,
			Groupbox,
			Line,
			ComboBox,
			Label,

			/// <summary>
			/// Sizes _classArray, so only the values before it have slots.
			/// </summary>
			MAX_THEME_CLASS,
			// No one class: the objects edited together are of several classes.
			All
		}

		/// <summary>
		/// Sub-group ids of the group box and line styles in the System group.
		/// </summary>
		public enum GroupboxTypes { vividgroup1, vividgroup2, vividgroup3, vividgroup4, vividgroup5, vividgroup6 }

		public enum LineTypes { dfltline }

		/// <summary>
		/// Marked as supporting style sets, so its Generic group resolves to the theme's shared
		/// SubClassGroup.
		/// </summary>
		private class PropClass : ThemeClass
		{
			public PropClass(Theme theme) : base(theme, null, "Generic") { _supportsStyleSet = true; }

			public void AddSubClass(ThemeSubClass subClass) { this.AddSubClass(subClass, true); }
		}

		#endregion

		#region PropSubClass class

		/// <summary>
		/// Draws through a single DefaultPart, which renders its own copy of the property as a
		/// theme shape.
		/// </summary>
		private class PropSubClass : ThemeSubClass
		{
			private enum Part
			{
				DefaultPart
			}

			public PropSubClass(ThemeClass themeClass, string name, ThemeSubClassId id, ThemeProp prop) : base(themeClass, name, id)
			{
				this._partList.Add(new DefaultPart(this));

				if (prop != null)
					UpdateProp(_name, prop);
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				this._partList[(int)Part.DefaultPart].Draw(dc, rect, props, state);
			}

			/// <summary>
			/// The name always changes. A null prop leaves the earlier values in place, while a
			/// non-null one is copied, recomputed and handed to the part.
			/// </summary>
			internal void UpdateProp(string name, ThemeProp prop)
			{
				_name = name;
				if (prop != null)
				{
					_prop.Copy(prop);
					_prop.UpdateCurVal();

					this._partList[(int)Part.DefaultPart].UpdateProp(prop);
				}
			}

			private class DefaultPart : ThemePart
			{
				public DefaultPart(ThemeSubClass subClass) : base(subClass, "PropSubClassDefaultPart") { }

				public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, PelteMex.Core.ControlState state)
				{
					ThemeHelper.DrawThemeShape(dc, rect, _prop, props, state);
				}
			}
		}

		#endregion

		#region StyleSet class

		public class StyleSet
		{
			protected Theme _owner;
			protected string _name;
			protected List<ThemeColor> _colorList;
			protected List<PropertyGroup> _propGroupList;
			protected ThemeIndexCollection<ThemeColor> _colors;
			protected ThemeIndexCollection<PropertyGroup> _propGroups;

			public string Name { get { return _name; } }
			public ThemeIndexCollection<ThemeColor> Colors { get { return _colors; } }
			public ThemeIndexCollection<PropertyGroup> PropertyGroups { get { return _propGroups; } }

			public StyleSet(Theme owner, string name, ThemeColor[] colors)
			{
				_owner = owner;
				_name = name;
				_colorList = new List<ThemeColor>();
				_colors = new ThemeIndexCollection<ThemeColor>(_colorList);
				_propGroupList = new List<PropertyGroup>();
				_propGroups = new ThemeIndexCollection<PropertyGroup>(_propGroupList);

				foreach (ThemeColor clr in colors)
					_colorList.Add(clr);
			}

			public StyleSet(Theme owner, string name, ThemeColor[] colors, int[] propClrIdx, ThemePropSetup[] props)
				: this(owner, name, colors)
			{              
				GeneratePropertySet(propClrIdx, props);
			}

			/// <summary>
			/// Rebuilds all groups, one unnamed group per setup and one property per color index.
			/// For example, two setups with indexes {0,2} give two groups of two properties each.
			/// Background, gradient and border colors that use a palette index are retargeted to
			/// each color index in turn, keeping their sub-index; explicit colors stay as set.
			/// </summary>
			public void GeneratePropertySet(int[] clrSetIdx, ThemePropSetup[] props)
			{
				_propGroupList.Clear();

				PropertyGroup grp;

				// A scratch prop is reused across iterations. This is safe because each Property
				// copies what it receives.
				ThemeProp ID = new ThemeProp(_owner, null);

				for (int i = 0; i < props.Length; i++)
				{
					grp = new PropertyGroup("");
					_propGroupList.Add(grp);

					ID.Copy(props[i]);

					for (int j = 0; j < clrSetIdx.Length; j++)
					{
						int clrIdx = clrSetIdx[j];
						ThemeColorRef cr = ID.BgColor;
						if (cr.ColorIdx != null)
							ID.BgColor = new ThemeColorRef(null, clrIdx, ID.BgColor.ColorSubIdx);

						cr = ID.BgGradientColor;
						if (cr.ColorIdx != null)
							ID.BgGradientColor = new ThemeColorRef(null, clrIdx, ID.BgGradientColor.ColorSubIdx);

						cr = ID.BorderColor;
						if (cr.ColorIdx != null)
							ID.BorderColor = new ThemeColorRef(null, clrIdx, ID.BorderColor.ColorSubIdx);

						// Names take the form "<color name> - <setup name>", using this set's
						// palette.
						grp.Properties.Add(Colors[clrIdx].Name + " - " + props[i].Name, ID);
					}
				}
			}
		}

		#endregion

		#region PropertyGroup class

		public class PropertyGroup
		{
			private List<Property> _propList;
			private string _name;
			private PropertyCollection _props;

			public string Name { get { return _name; } }
			public PropertyCollection Properties { get { return _props; } }

			private PropertyGroup() { }
			public PropertyGroup(string name)
			{
				_name = name;
				_propList = new List<Property>();
				_props = new PropertyCollection(this, _propList);
			}

			public class PropertyCollection : ThemeIndexCollection<Property>
			{
				private PropertyGroup _owner;

				internal PropertyCollection(PropertyGroup owner, List<Property> list) : base(list) { _owner = owner; }

				internal void Add(string name, ThemeProp prop) { _list.Add(new Property(name, _owner, prop)); }
			}
		}

		#endregion

		#region Property class

		public class Property
		{
			private string _name;
			private PropertyGroup _group;
			private ThemeProp _prop;

			public string Name { get { return _name; } }
			public PropertyGroup Group { get { return _group; } }
			public ThemeProp ThemeProp { get { return _prop; } }

			private Property() { }
			/// <summary>
			/// Keeps its own ThemeProp, so later changes to the source do not reach it.
			/// </summary>
			public Property(string name, PropertyGroup group, ThemeProp prop)
			{
				_name = name;
				_group = group;
				_prop = new ThemeProp(prop.Theme, null);

				if (prop != null)
					_prop.Copy(prop);
			}
		}

		#endregion

		#endregion
	}
}
