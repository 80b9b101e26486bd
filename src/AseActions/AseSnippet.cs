using System;

namespace PelteMex.AseActions
{
	/// <summary>
	/// A named piece of script a user keeps to insert into other scripts.
	/// </summary>
	public class AseSnippet
	{
		public AseSnippet(string name, string description, string script)
		{
			Name = name;
			Description = description;
			Script = script;
		}

		public string Name { get; set; }
		public string Description { get; set; }
		public string Script { get; set; }
	}
}
