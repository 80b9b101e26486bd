using System;

namespace PelteMex.AseCore.Engine
{
	/// <summary>
	/// How a type registered with the function table is named to script writers ("Button",
	/// "Font", ...).
	/// </summary>
	public class AseTypeInfo
	{
		public AseTypeInfo(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}
