/*
 * A macro carries a read-only Guid and an editable name, description, string return type, script
 * lines and parameters; each parameter is read-only, with a string type and an array flag.
 */
using System;
using System.Collections.Generic;

namespace PelteMex.Interfaces
{
	public interface IMacro
	{
		string Name { get; set; }
		Guid Id { get; }

		string Description { get; set; }
		string ReturnType { get; set; }
		List<string> ScriptLines { get; set; }
		List<IMacroParameter> Parameters { get; set; }
	}

	public interface IMacroParameter
	{
        string Name { get;}
        string Type { get;}
        string Description { get;}
        bool IsArray { get;}
	}
}
