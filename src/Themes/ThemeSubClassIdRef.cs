/*
 * Holds theme-bound values that can be set explicitly or left to default, and resolves the value
 * actually used. ThemeSubClassIdRef pairs a subclass id with a theme and class, and looks up the
 * subclass whenever the theme or id is assigned. The color, string, int and enum refs each keep an
 * optional set value, a current value and a default. UpdateCurVal resolves the current value from
 * the set value, then the theme palette for colors, then a parent ref, and Reset goes back to the
 * default. Load and Save map each ref to the attributes of one XML element.
 */
using System;
using System.Xml.XPath;
using System.Xml;
using PelteMex.Core;

namespace PelteMex.Themes
{
	/////////////////////////////////////////////////////////////////////////////
	public struct ThemeSubClassIdRef
	{
		/// <summary>
		/// These are the attribute names Load reads and Save writes.
		/// </summary>
		private const string keyGroup = "Group";
		private const string keySubGroup = "Subgroup";
		private const string keyId = "Id";
	
		//// DATA MEMBERS ////
		private Theme _theme;
		/// <summary>
		/// _subClass caches a lookup result. QueryThemeForSubClass refreshes it when Theme or
		/// SubClassId is assigned and on Load.
		/// </summary>
		private ThemeSubClass _subClass;
		private ThemeSubClassId _subClassId;

		//// MEMBERS ////
		public Theme Theme { get { return _theme; } set { _theme = value; QueryThemeForSubClass(); } }
		public ThemeSubClass SubClass { get { return _subClass; } }
		/// <summary>
		/// Assigning ClassType directly does not repeat the lookup. Assign Theme or SubClassId
		/// afterwards to refresh SubClass.
		/// </summary>
		public Theme.Class ClassType;
		public ThemeSubClassId SubClassId { get { return _subClassId; } set { _subClassId = value; QueryThemeForSubClass(); } }
	
		/////////////////////////////////////////////////////////////////////////
		public ThemeSubClassIdRef(Theme theme, Theme.Class classType, ThemeSubClassId subClassId)
		{
			_theme = theme;
			ClassType = classType;
			_subClass = null;
			_subClassId = subClassId;
			// With a null theme, SubClass stays null here.
			QueryThemeForSubClass();
		}

		/////////////////////////////////////////////////////////////////////////
		public override string ToString()
		{
			// Throws if SubClass is null, as it is for a ref built without a theme.
			return SubClass.Name;
		}
		
		/////////////////////////////////////////////////////////////////////////
		public static implicit operator ThemeSubClassId(ThemeSubClassIdRef idRef)
		{
			return idRef.SubClassId;
		}
		
		/////////////////////////////////////////////////////////////////////////
		public static implicit operator ThemeSubClassIdRef(ThemeSubClassId idVal)
		{
			// A ref built from a bare id has no theme and ClassType MAX_THEME_CLASS, so no lookup
			// happens until Theme is assigned.
			return new ThemeSubClassIdRef(null, Theme.Class.MAX_THEME_CLASS, idVal);
		}
		
		/////////////////////////////////////////////////////////////////////////
		public object Clone()
		{
			// Returns the copy boxed as object.
			ThemeSubClassIdRef cloneVal = new ThemeSubClassIdRef();
			cloneVal.Copy(this);
			return cloneVal;
		}
		
		/////////////////////////////////////////////////////////////////////////
		public void Copy(ThemeSubClassIdRef sourceRef)
		{	
			// Assigning Theme through the property runs a lookup with this instance's old
			// ClassType and id. The lines below then overwrite ClassType and the cached _subClass
			// with the source's values, so the result matches the source.
			this.Theme = sourceRef.Theme;
			ClassType = sourceRef.ClassType;
			_subClass = sourceRef._subClass;
			_subClassId = sourceRef._subClassId;
		}
		
                public void Load(XPathNavigator node)
                {
			// Generic and 0 are the fallback values passed to TextConverter for each part. The
			// lookup then runs again with the new id.
			_subClassId.Group = (ThemeSubClassGroup)TextConverter.Enum(
				typeof(ThemeSubClassGroup), node.GetAttribute(keyGroup, string.Empty), ThemeSubClassGroup.Generic);
			_subClassId.SubGroupId = TextConverter.Int(node.GetAttribute(keySubGroup, string.Empty), 0);
			_subClassId.SubClassId = TextConverter.Int(node.GetAttribute(keyId, string.Empty), 0);
			QueryThemeForSubClass();
                }
                	
                public void Save(XmlWriter outputWriter, string nodeName)
		{
			// Unlike the other refs, this always writes its element, with all three parts of the
			// id.
			outputWriter.WriteStartElement(nodeName);
			outputWriter.WriteAttributeString(keyGroup, _subClassId.Group.ToString());
			outputWriter.WriteAttributeString(keySubGroup, _subClassId.SubGroupId.ToString());
			outputWriter.WriteAttributeString(keyId, _subClassId.SubClassId.ToString());
			outputWriter.WriteEndElement();
		}
		
		/////////////////////////////////////////////////////////////////////////
		private void QueryThemeForSubClass()
		{
			// Without a theme, the cached SubClass is left as it was.
			if (_theme == null)
				return;
				
			ThemeClass themeClass = _theme.Classes[ClassType];
			// When the theme has no class for ClassType, the previous SubClass is also kept.
			if (themeClass != null)
				_subClass = themeClass.GetSubClass(_subClassId);
		}
	}
	
	/////////////////////////////////////////////////////////////////////////////
	public struct ThemeColorRef : System.ICloneable
	{
		private const string keyColor = "Color";
		private const string keyColorIdx = "Idx";
		private const string keyColorSubIdx = "SubIdx";
		
		//// DATA MEMBERS ////
		private System.Drawing.Color _curVal;
		/// <summary>
		/// _dfltVal is what Reset restores. _curVal is the resolved color returned by CurVal and by
		/// the implicit conversion.
		/// </summary>
		private System.Drawing.Color _dfltVal;
		/// <summary>
		/// UpdateCurVal fills _name from theme.ColorName, and ToString prefers it when it is not
		/// empty.
		/// </summary>
		private string _name;
		
		//// MEMBERS ////
		public System.Drawing.Color CurVal { get { return _curVal; } }
		/// <summary>
		/// Color and ColorIdx are the two ways to set a value. An explicit color wins over a
		/// palette index when both are present, in UpdateCurVal and in Save alike.
		/// </summary>
		public System.Drawing.Color? Color;
		public int? ColorIdx;
		/// <summary>
		/// ColorSubIdx picks an entry within the theme color at ColorIdx and only matters when an
		/// index is set.
		/// </summary>
		public int ColorSubIdx;
				
		/////////////////////////////////////////////////////////////////////////
		public ThemeColorRef(System.Drawing.Color color)
		    :this(color, null, 0, color)
		{ }

		/// <summary>
		/// A null color gives Transparent as both the default and the current value.
		/// </summary>
		public ThemeColorRef(System.Drawing.Color? color, int? colorIdx = null, int colorSubIdx = 0)
			:this(color, colorIdx, colorSubIdx, (color.HasValue ? color.Value : System.Drawing.Color.Transparent))
		{}

		public ThemeColorRef(System.Drawing.Color? color, int? colorIdx, int colorSubIdx, System.Drawing.Color dfltVal)
		{
			Color = color;
			ColorIdx = colorIdx;
			ColorSubIdx = colorSubIdx;
			_curVal = _dfltVal = dfltVal;
			_name = null;
		}
		
		/////////////////////////////////////////////////////////////////////////
		public override string ToString()
		{
			// Order: theme name, then explicit color, then the index, shown as "Theme Color 3:1"
			// for ColorIdx 3 and ColorSubIdx 1, then "Default".
			if (!string.IsNullOrEmpty(_name))
				return _name;
			if (Color.HasValue)
				return Color.Value.ToString();
			if (ColorIdx.HasValue)
				return "Theme Color " + ColorIdx.Value + ":" + ColorSubIdx;
			return "Default";
		}

		/////////////////////////////////////////////////////////////////////////
		public static implicit operator System.Drawing.Color(ThemeColorRef clrRef)
		{
			// Returns the resolved value, which is only as current as the last UpdateCurVal or
			// Reset.
			return clrRef.CurVal;
		}
		
		/////////////////////////////////////////////////////////////////////////
		public static implicit operator ThemeColorRef(System.Drawing.Color clrVal)
		{
			return new ThemeColorRef(clrVal);
		}

		/////////////////////////////////////////////////////////////////////////
		public void Reset()
		{
			// Clears both ways of setting a value, so a later UpdateCurVal takes the parent's
			// value. _name is kept.
			Color = null;
			ColorIdx = null;
			ColorSubIdx = 0;
			_curVal = _dfltVal;
		}

		/////////////////////////////////////////////////////////////////////////
		public object Clone()
		{
			ThemeColorRef cloneVal = new ThemeColorRef();
			cloneVal.Copy(this);
			return cloneVal;
		}
		
		/////////////////////////////////////////////////////////////////////////
		public void Copy(ThemeColorRef sourceRef)
		{
			// Copies the set values and the resolved state, but not _name, so the copy's ToString
			// falls back to the color or index text until UpdateCurVal runs with a theme.
			Color = sourceRef.Color;
			ColorIdx = sourceRef.ColorIdx;
			ColorSubIdx = sourceRef.ColorSubIdx;
			_curVal = sourceRef.CurVal;
			_dfltVal = sourceRef._dfltVal;
		}
		
		/////////////////////////////////////////////////////////////////////////
		public void UpdateCurVal(Theme theme, ThemeColorRef? parentRef)
		{
			// Resolution order is the explicit Color, then the theme palette entry at ColorIdx and
			// ColorSubIdx, then the parent's current value. If none applies, _curVal is left
			// unchanged.
			if (Color.HasValue)
			{
				_curVal = Color.Value;
			}
			else if (theme != null && ColorIdx.HasValue)
			{
				// If ColorIdx is set but there is no theme, the parent branch is used instead. If
				// the theme has no color at that index, _curVal is kept and the parent is not
				// consulted.
				ThemeColor color = theme.Colors[ColorIdx.Value];
				if (color != null)
				{
					_curVal = color[ColorSubIdx];
				}
			}
			else if (parentRef.HasValue)
			{
				_curVal = parentRef.Value.CurVal;
			}

			// The name is refreshed on every call that has a theme, even when the value came from
			// Color or the parent.
			if (theme != null)
				_name = theme.ColorName(this);
		}
		
		/////////////////////////////////////////////////////////////////////////
                public void Load(XPathNavigator node)
                {
			// An explicit Color attribute ends loading at once, leaving ColorIdx and ColorSubIdx
			// as they were.
			string valueText = node.GetAttribute(keyColor, string.Empty);
			if (valueText != string.Empty)
			{
				Color = TextConverter.Color(valueText);
				return;
			}
			
			valueText = node.GetAttribute(keyColorIdx, string.Empty);
			if (valueText != string.Empty)
			{
				ColorIdx = TextConverter.Int(valueText, 0);
			}
			// SubIdx is read whenever there is no Color attribute, even without Idx, with 0 as the
			// fallback.
			ColorSubIdx = TextConverter.Int(node.GetAttribute(keyColorSubIdx, string.Empty), 0);
		}
                	
		/////////////////////////////////////////////////////////////////////////
                public void Save(XmlWriter outputWriter, string nodeName)
		{
			// A ref with neither an explicit color nor an index writes no element, so a later Load
			// leaves that ref's defaults in place.
			if (!Color.HasValue && !ColorIdx.HasValue)
				return;
				
			outputWriter.WriteStartElement(nodeName);
			// When both are set, only Color is written, matching its priority in UpdateCurVal.
			if (Color != null)
			{
				outputWriter.WriteAttributeString(keyColor, TextConverter.ToString(Color.Value));
                        }
			else if (ColorIdx.HasValue)
			{
				outputWriter.WriteAttributeString(keyColorIdx, ColorIdx.Value.ToString());
				outputWriter.WriteAttributeString(keyColorSubIdx, ColorSubIdx.ToString());
			}
			outputWriter.WriteEndElement();
		}
	}
	
	/////////////////////////////////////////////////////////////////////////////
	public struct ThemeStringRef : System.ICloneable
	{
		private const string keyValue = "Value";
		
		//// DATA MEMBERS ////
		private string _curVal;
		/// <summary>
		/// A null SetVal means unset. UpdateCurVal then takes the parent's value, or keeps the
		/// current value when there is no parent.
		/// </summary>
		private string _dfltVal;
		
		//// MEMBERS ////
		public string SetVal;
		public string CurVal { get { return _curVal; } }
		
		/////////////////////////////////////////////////////////////////////////
		public ThemeStringRef(string value, string dfltVal)
		{
			SetVal = value;
			_curVal = _dfltVal = dfltVal;
		}

		/////////////////////////////////////////////////////////////////////////
		public override string ToString()
		{
			// Shows only the explicitly set text, not the resolved value.
			return (SetVal != null ? SetVal : "");
		}

		/////////////////////////////////////////////////////////////////////////
		public static implicit operator string(ThemeStringRef stringRef)
		{
			return stringRef.CurVal;
		}
		
		/////////////////////////////////////////////////////////////////////////
		public static implicit operator ThemeStringRef(string stringVal)
		{
			// A plain string becomes both the set value and the default.
			return new ThemeStringRef(stringVal, stringVal);
		}

		/////////////////////////////////////////////////////////////////////////
		public void Reset()
		{
			SetVal = null;
			_curVal = _dfltVal;
		}
		
		/////////////////////////////////////////////////////////////////////////
		public object Clone()
		{
			ThemeStringRef cloneVal = new ThemeStringRef();
			cloneVal.Copy(this);
			return cloneVal;
		}
		
		/////////////////////////////////////////////////////////////////////////
		public void Copy(ThemeStringRef sourceRef)
		{
			SetVal = sourceRef.SetVal;
			_curVal = sourceRef._curVal;
			_dfltVal = sourceRef._dfltVal;
		}
		
		/////////////////////////////////////////////////////////////////////////
		public void UpdateCurVal(ThemeStringRef? parentRef)
		{
			// There is no theme step here: the set value, else the parent, else unchanged.
			if (SetVal != null)
			{
				_curVal = SetVal;
			}
			else if (parentRef.HasValue)
			{
				_curVal = parentRef.Value.CurVal;
			}
		}
		
		/////////////////////////////////////////////////////////////////////////
                public void Load(XPathNavigator node)
                {
			string valueText = node.GetAttribute(keyValue, string.Empty);
			// A missing attribute and an empty one are treated alike and leave SetVal unchanged,
			// so an empty string is never loaded as a set value.
			if (valueText != string.Empty)
			{
				SetVal = valueText;
			}
		}
                	
		/////////////////////////////////////////////////////////////////////////
                public void Save(XmlWriter outputWriter, string nodeName)
		{
			// An unset value writes no element.
			if (SetVal == null)
				return;
				
			outputWriter.WriteStartElement(nodeName);
			outputWriter.WriteAttributeString(keyValue, SetVal);
			outputWriter.WriteEndElement();
		}
	}
	
	/////////////////////////////////////////////////////////////////////////////
	public struct ThemeIntRef : System.ICloneable
	{
		private const string keyValue = "Value";
		
		//// DATA MEMBERS ////
		private int _curVal;
		private int _dfltVal;
		
		//// MEMBERS ////
		public int? SetVal;
		public int CurVal { get { return _curVal; } }
		
		/////////////////////////////////////////////////////////////////////////
		public ThemeIntRef(int? value, int dfltVal)
		{
			SetVal = value;
			_curVal = _dfltVal = dfltVal;
		}

		/////////////////////////////////////////////////////////////////////////
		public override string ToString()
		{
			if (!SetVal.HasValue)
				return "Default";
			// Example: SetVal 12 shows as "12 pt", and an unset value shows as "Default".
			return SetVal.Value.ToString() + " pt";
		}

		/////////////////////////////////////////////////////////////////////////
		public static implicit operator int(ThemeIntRef intRef)
		{
			return intRef.CurVal;
		}
		
		/////////////////////////////////////////////////////////////////////////
		public static implicit operator ThemeIntRef(int intVal)
		{
			return new ThemeIntRef(intVal, intVal);
		}

		/////////////////////////////////////////////////////////////////////////
		public void Reset()
		{
			SetVal = null;
			_curVal = _dfltVal;
		}
		
		/////////////////////////////////////////////////////////////////////////
		public object Clone()
		{
			ThemeIntRef cloneVal = new ThemeIntRef();
			cloneVal.Copy(this);
			return cloneVal;
		}
		
		/////////////////////////////////////////////////////////////////////////
		public void Copy(ThemeIntRef sourceRef)
		{
			SetVal = sourceRef.SetVal;
			_curVal = sourceRef._curVal;
			_dfltVal = sourceRef._dfltVal;
		}
		
		/////////////////////////////////////////////////////////////////////////
		public void UpdateCurVal(ThemeIntRef? parentRef)
		{
			if (SetVal.HasValue)
			{
				_curVal = SetVal.Value;
			}
			else if (parentRef.HasValue)
			{
				_curVal = parentRef.Value.CurVal;
			}
		}
		
		/////////////////////////////////////////////////////////////////////////
                public void Load(XPathNavigator node)
                {
			string valueText = node.GetAttribute(keyValue, string.Empty);
			if (valueText != string.Empty)
			{
				// The text is parsed as a double with fallback 10.0, and Convert.ToInt32 rounds to
				// the nearest integer, with halves going to even: "10.4" gives 10, "2.5" gives 2
				// and "3.5" gives 4.
				SetVal = Convert.ToInt32(TextConverter.Double(valueText, 10.0));
			}
		}
                	
		/////////////////////////////////////////////////////////////////////////
                public void Save(XmlWriter outputWriter, string nodeName)
		{
			if (!SetVal.HasValue)
				return;
				
			outputWriter.WriteStartElement(nodeName);
			outputWriter.WriteAttributeString(keyValue, SetVal.Value.ToString());
			outputWriter.WriteEndElement();
		}
	}
	
	/////////////////////////////////////////////////////////////////////////////
	public struct ThemeEnumRef<T> : System.ICloneable
		where T : struct
	{
		private const string keyValue = "Value";
		
		//// DATA MEMBERS ////
		private T _curVal;
		private T _dfltVal;
		
		//// MEMBERS ////
		public T? SetVal;
		public T CurVal { get { return _curVal; } }
		
		/////////////////////////////////////////////////////////////////////////
		public ThemeEnumRef(T? value, T dfltVal)
		{
			SetVal = value;
			_curVal = _dfltVal = dfltVal;
		}

		/////////////////////////////////////////////////////////////////////////
		public override string ToString()
		{
			if (!SetVal.HasValue)
				return "Default";
			return SetVal.Value.ToString();
		}

		/////////////////////////////////////////////////////////////////////////
		public static implicit operator T(ThemeEnumRef<T> enumRef)
		{
			return enumRef._curVal;
		}
		
		/////////////////////////////////////////////////////////////////////////
		public static implicit operator ThemeEnumRef<T>(T enumVal)
		{
			// A plain value becomes both the set value and the default, so Save writes it.
			return new ThemeEnumRef<T>(enumVal, enumVal);
		}

		/////////////////////////////////////////////////////////////////////////
		public void Reset()
		{
			SetVal = null;
			_curVal = _dfltVal;
		}
		
		/////////////////////////////////////////////////////////////////////////
		public object Clone()
		{
			ThemeEnumRef<T> cloneVal = new ThemeEnumRef<T>();
			cloneVal.Copy(this);
			return cloneVal;
		}
		
		/////////////////////////////////////////////////////////////////////////
		public void Copy(ThemeEnumRef<T> sourceRef)
		{
			SetVal = sourceRef.SetVal;
			_curVal = sourceRef.CurVal;
			_dfltVal = sourceRef._dfltVal;
		}
		
		/////////////////////////////////////////////////////////////////////////
		public void UpdateCurVal(ThemeEnumRef<T>? parentRef)
		{
			if (SetVal.HasValue)
			{
				_curVal = SetVal.Value;
			}
			else if (parentRef.HasValue)
			{
				// Same order as the other refs: the set value, else the parent's current value,
				// else unchanged.
				_curVal = parentRef.Value.CurVal;
			}
		}
		
		/////////////////////////////////////////////////////////////////////////
                public void Load(XPathNavigator node)
                {
			// Unlike the other Load methods, this assigns SetVal even when the attribute is
			// missing, with 0 as the fallback passed to TextConverter.Enum. After Load returns,
			// the ref always has a set value.
			SetVal = (T)TextConverter.Enum(typeof(T), node.GetAttribute(keyValue, string.Empty), 0);
		}
                	
		/////////////////////////////////////////////////////////////////////////
                public void Save(XmlWriter outputWriter, string nodeName)
		{
			if (!SetVal.HasValue)
				return;
				
			outputWriter.WriteStartElement(nodeName);
			// Writes the enum value as its ToString text.
			outputWriter.WriteAttributeString(keyValue, SetVal.Value.ToString());
			outputWriter.WriteEndElement();
		}
	}
}
