/*
 * Lets XPath queries read caller-supplied values as $name variables. A caller adds values with
 * AddVariable, compiles the query with Compile, and sets this context on the compiled expression
 * before evaluating it. The XPath engine then calls ResolveVariable for each $name and reads the
 * value through the nested Variable. Values are normalized when they are added, so a Variable
 * holds only text, a boolean, a navigator or a double.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace PelteMex.AseCore.Engine
{
	/// <summary>
	/// Lets an XPath query refer to values given with it as $name variables.
	/// </summary>
	public class XmlDynamicContext : XsltContext
	{
		private class Variable : IXsltContextVariable
		{
			private readonly object _value;

			public Variable(object value)
			{
				_value = value;
			}

			public bool IsLocal { get { return false; } }
			public bool IsParam { get { return false; } }

			public XPathResultType VariableType
			{
				get
				{
					// Because AddVariable has already normalized the value, the fall-through case
					// here only ever sees doubles.
					if (_value is string) return XPathResultType.String;
					if (_value is bool) return XPathResultType.Boolean;
					if (_value is XPathNavigator) return XPathResultType.Navigator;
					return XPathResultType.Number;
				}
			}

			public object Evaluate(XsltContext xsltContext)
			{
				return _value;
			}
		}

		private readonly Dictionary<string, Variable> _variables = new Dictionary<string, Variable>();

		/// <summary>
		/// XsltContext needs a name table, and this context keeps its own fresh one.
		/// </summary>
		public XmlDynamicContext()
			: base(new NameTable())
		{
		}

		public static XPathExpression Compile(string xpath)
		{
			return XPathExpression.Compile(xpath);
		}

		/// <summary>
		/// Makes value known as $name. Numbers are given as doubles and other values that are not
		/// text, booleans or navigators as their text.
		/// </summary>
		public void AddVariable(string name, object value)
		{
			// The AseXmlNode is converted before the null test so that it then takes the XmlNode
			// branch below.
			if (value is AseXmlNode)
				value = (XmlNode)(AseXmlNode)value;
			if (value == null)
				value = "";
			else if (value is XmlNode)
				value = ((XmlNode)value).CreateNavigator();
			else if (!(value is string || value is bool || value is XPathNavigator))
			{
				// A value that converts to a number, such as an int 3, is stored as 3.0; any other
				// value is stored as its ToString() text.
				double? number = Ast.AstOperator.ToNumber(value);
				value = number.HasValue ? number.Value : value.ToString();
			}
			// Adding a name that is already present replaces its value.
			_variables[name] = new Variable(value);
		}

		public override IXsltContextVariable ResolveVariable(string prefix, string name)
		{
			Variable variable;
			// The prefix is ignored, so $p:x and $x resolve to the same value.
			if (!_variables.TryGetValue(name, out variable))
				throw new XPathException("Unknown variable $" + name);
			return variable;
		}

		public override IXsltContextFunction ResolveFunction(string prefix, string name, XPathResultType[] argTypes)
		{
			// No custom functions are offered, so queries can use only XPath's built-in functions.
			return null;
		}

		public override bool Whitespace { get { return true; } }

		public override bool PreserveWhitespace(XPathNavigator node)
		{
			return true;
		}

		public override int CompareDocument(string baseUri, string nextbaseUri)
		{
			return 0;
		}
	}
}
