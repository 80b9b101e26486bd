using System;

namespace PelteMex.AseCore.Engine
{
	/// <summary>
	/// A page a design script asks for: made from the template page at TemplatePagePathAndName,
	/// named NewPageName in the folder NewPagePath, with VariableValue handed to its script.
	/// </summary>
	public class NewPageFromTemplateData
	{
		public string TemplatePagePathAndName;
		public string NewPagePath;
		public string NewPageName;
		public object VariableValue;
	}
}
