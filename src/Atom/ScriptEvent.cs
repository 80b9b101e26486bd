using System;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Compiler;
using PelteMex.AseCore.Engine;

namespace PelteMex.Atom
{
	/// <summary>
	/// One event script of an object or project: the event it runs on (a system event, or a
	/// user event raised by its name), its script text, a description, and how it runs beside
	/// the scripts already running. The text is parsed when first run and again after it
	/// changes.
	/// </summary>
	public class ScriptEvent : ICloneable
	{
		private string _script;
		private AstScriptBlock _compiled;

		public ScriptEvent(ScriptEventType type, string script)
		{
			Type = type;
			Name = type.ToString();
			Script = script;
			InterruptType = AseInterruptType.Default;
		}

		public ScriptEvent(string name, string script)
			: this(ScriptEventType.User, script)
		{
			Name = name;
		}

		public ScriptEventType Type { get; private set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public AseInterruptType InterruptType { get; set; }

		public string Script
		{
			get { return _script; }
			set
			{
				_script = value;
				_compiled = null;
			}
		}

		/// <summary>
		/// How the event runs: an event left at Default joins the queue of the events raised with
		/// it (None).
		/// </summary>
		public AseInterruptType GetExecInterruptType()
		{
			return InterruptType == AseInterruptType.Default ? AseInterruptType.None : InterruptType;
		}

		/// <summary>
		/// The parsed script, named after the event for the debugger; null when it has no script or
		/// does not parse.
		/// </summary>
		public AstNode Compile(AseEvaluator evaluator)
		{
			if (_compiled == null && evaluator != null && !string.IsNullOrEmpty(_script))
			{
				_compiled = evaluator.EvaluateScript(_script);
				if (_compiled != null)
					_compiled.ScriptName = EventPrototype(Type, Name);
			}
			return _compiled;
		}

		/// <summary>
		/// Same kind of event: the same type, and for user events the same name.
		/// </summary>
		public bool IsLike(ScriptEvent other)
		{
			if (other == null || other.Type != Type)
				return false;
			return Type != ScriptEventType.User || string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// How an event is named to script writers: a user event by its name, a system event by
		/// its type.
		/// </summary>
		public static string EventPrototype(ScriptEventType type, string name)
		{
			return type == ScriptEventType.User ? name : type.ToString();
		}

		public object Clone()
		{
			ScriptEvent copy = (ScriptEvent)MemberwiseClone();
			copy._compiled = null;
			return copy;
		}
	}
}
