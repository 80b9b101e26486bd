using System;
using PelteMex.AseActionCommon;

namespace PelteMex.AseCore.Base
{
	/// <summary>
	/// One parameter of a script function or statement: its .NET type (null when any value goes),
	/// the ActionParam attribute that tells the editors how to fill it, its name and description,
	/// and whether it may be left out.
	/// </summary>
	public class AseParamInfo
	{
		public AseParamInfo(Type type, ActionParam attribute, string name)
			: this(type, attribute, name, null, false)
		{
		}

		public AseParamInfo(Type type, ActionParam attribute, string name, string description)
			: this(type, attribute, name, description, false)
		{
		}

		public AseParamInfo(Type type, ActionParam attribute, string name, string description, bool isOptional)
		{
			Type = type;
			Attribute = attribute;
			Name = name;
			Description = description;
			IsOptional = isOptional;
		}

		public Type Type { get; private set; }
		public ActionParam Attribute { get; private set; }
		public string Name { get; private set; }
		public string Description { get; private set; }
		public bool IsOptional { get; private set; }

		public AseParamInfo Clone()
		{
			return (AseParamInfo)MemberwiseClone();
		}
	}
}
