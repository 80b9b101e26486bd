using System;
using System.Xml;
using System.Xml.XPath;
using PelteMex.AseActionCommon;
using PelteMex.AseCore.Ast;

namespace PelteMex.AseCore.Engine
{
	/// <summary>
	/// Base of the script's own value types (colours, fonts, rectangles, screen objects, XML
	/// nodes, ...). It names the type, copies, saves and loads it as text, and carries the
	/// properties that several types share (colour and font): a type that has one overrides it,
	/// and the others refuse it when a script asks.
	/// </summary>
	[ActionAttr(null, "AseType_this_DescriptionKey", ActionCategory.ScreenObjects)]
	public class AseType : IAseType
	{
		public virtual string Name { get { return GetType().Name; } }

		public virtual bool IsValueType { get { return false; } }

		public virtual bool CanConvertToType(Type destType)
		{
			return destType.IsAssignableFrom(GetType());
		}

		public virtual object ConvertToType(Type destType)
		{
			return destType.IsAssignableFrom(GetType()) ? this : null;
		}

		/// <summary>
		/// A copy to keep apart from this one; types with no state of their own share themselves.
		/// </summary>
		public virtual AseType Clone()
		{
			return this;
		}

		/// <summary>
		/// Reads the value from the text Save gave.
		/// </summary>
		public virtual bool Load(XPathNavigator node, string valStr)
		{
			return false;
		}

		/// <summary>
		/// Gives the value as text; className comes in as the type's name and may be changed.
		/// </summary>
		public virtual bool Save(XmlWriter writer, out string valStr, ref string className)
		{
			valStr = ToString();
			return valStr != null;
		}

		/// <summary>
		/// A new value of the script type saved under that class name, or null.
		/// </summary>
		public static AseType CreateByClassName(string className)
		{
			foreach (Type type in typeof(AseType).Assembly.GetTypes())
			{
				if (type.Name == className && typeof(AseType).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
					return (AseType)Activator.CreateInstance(type);
			}
			return null;
		}

		protected AseScriptException NotSupported(string property)
		{
			return new AseScriptException(string.Format("A {0} has no {1}", Name, property), null);
		}

		#region Shared properties

		public virtual AseColor Color
		{
			[ActionAttr(null, "GetColor_DescriptionKey", ActionCategory.Color)]
			get { throw NotSupported("colour"); }
			[ActionAttr(null, "SetColor_DescriptionKey", ActionCategory.Color)]
			set { throw NotSupported("colour"); }
		}

		public virtual string FontFace
		{
			[ActionAttr(null, "GetFontFace_DescriptionKey", ActionCategory.Font)]
			get { throw NotSupported("font"); }
			[ActionAttr(null, "SetFontFace_DescriptionKey", ActionCategory.Font)]
			set { throw NotSupported("font"); }
		}

		public virtual double FontSize
		{
			[ActionAttr(null, "GetFontSize_DescriptionKey", ActionCategory.Font)]
			get { throw NotSupported("font"); }
			[ActionAttr(null, "SetFontSize_DescriptionKey", ActionCategory.Font)]
			set { throw NotSupported("font"); }
		}

		public virtual bool FontBold
		{
			[ActionAttr(null, "GetFontBold_DescriptionKey", ActionCategory.Font)]
			get { throw NotSupported("font"); }
			[ActionAttr(null, "SetFontBold_DescriptionKey", ActionCategory.Font)]
			set { throw NotSupported("font"); }
		}

		public virtual bool FontItalic
		{
			[ActionAttr(null, "GetFontItalic_DescriptionKey", ActionCategory.Font)]
			get { throw NotSupported("font"); }
			[ActionAttr(null, "SetFontItalic_DescriptionKey", ActionCategory.Font)]
			set { throw NotSupported("font"); }
		}

		public virtual bool FontUnderline
		{
			[ActionAttr(null, "GetFontUnderline_DescriptionKey", ActionCategory.Font)]
			get { throw NotSupported("font"); }
			[ActionAttr(null, "SetFontUnderline_DescriptionKey", ActionCategory.Font)]
			set { throw NotSupported("font"); }
		}

		public virtual bool FontStrikethrough
		{
			[ActionAttr(null, "GetFontStrikethrough_DescriptionKey", ActionCategory.Font)]
			get { throw NotSupported("font"); }
			[ActionAttr(null, "SetFontStrikethrough_DescriptionKey", ActionCategory.Font)]
			set { throw NotSupported("font"); }
		}

		#endregion
	}
}
