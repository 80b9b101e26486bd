using System;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// One row of a table: its values in column order, and an optional name to find it by.
	/// </summary>
	public class AseTableRow : AseListVar
	{
		public AseTableRow(string name)
		{
			Name = name;
		}

		public string Name { get; set; }
	}
}
