using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using PelteMex.AseCore.Engine;
using PelteMex.Interfaces;

namespace PelteMex.Atom
{
	/// <summary>
	/// The event scripts of one owner (an object or a project). Saved as &lt;events&gt; holding an
	/// &lt;event type="..." name="..." interrupt="..." desc="..."&gt; with the script as its text.
	/// </summary>
	public class ScriptEvents : IEnumerable<ScriptEvent>
	{
		private IScriptEventOwner _owner;
		private List<ScriptEvent> _events = new List<ScriptEvent>();

		public ScriptEvents(IScriptEventOwner owner)
		{
			_owner = owner;
		}

		/// <summary>
		/// Reads the events from an &lt;events&gt; element.
		/// </summary>
		public ScriptEvents(IScriptEventOwner owner, XPathNavigator node)
			: this(owner)
		{
			XPathNodeIterator iter = node.SelectChildren("event", string.Empty);
			while (iter.MoveNext())
			{
				XPathNavigator item = iter.Current;
				ScriptEventType type;
				try { type = (ScriptEventType)Enum.Parse(typeof(ScriptEventType), item.GetAttribute("type", string.Empty), true); }
				catch (ArgumentException) { continue; }
				ScriptEvent ev = type == ScriptEventType.User ? new ScriptEvent(item.GetAttribute("name", string.Empty), item.Value) : new ScriptEvent(type, item.Value);
				string desc = item.GetAttribute("desc", string.Empty);
				ev.Description = desc.Length > 0 ? desc : null;
				try { ev.InterruptType = (AseInterruptType)Enum.Parse(typeof(AseInterruptType), item.GetAttribute("interrupt", string.Empty), true); }
				catch (ArgumentException) { }
				_events.Add(ev);
			}
		}

		public ScriptEvents Clone(IScriptEventOwner owner)
		{
			ScriptEvents copy = new ScriptEvents(owner);
			foreach (ScriptEvent ev in _events)
				copy._events.Add((ScriptEvent)ev.Clone());
			return copy;
		}

		public void Save(XmlWriter writer)
		{
			writer.WriteStartElement("events");
			foreach (ScriptEvent ev in _events)
			{
				if (string.IsNullOrEmpty(ev.Script) && ev.Type != ScriptEventType.User)
					continue;
				writer.WriteStartElement("event");
				writer.WriteAttributeString("type", ev.Type.ToString());
				if (ev.Type == ScriptEventType.User)
					writer.WriteAttributeString("name", ev.Name ?? "");
				if (ev.InterruptType != AseInterruptType.Default)
					writer.WriteAttributeString("interrupt", ev.InterruptType.ToString());
				if (!string.IsNullOrEmpty(ev.Description))
					writer.WriteAttributeString("desc", ev.Description);
				writer.WriteCData(ev.Script ?? "");
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// The script of an event type; null when there is none. Setting makes the event when
		/// needed.
		/// </summary>
		public string this[ScriptEventType type]
		{
			get
			{
				ScriptEvent ev = GetEvent(type);
				return ev == null ? null : ev.Script;
			}
			set
			{
				ScriptEvent ev = GetEvent(type);
				if (ev == null)
					_events.Add(new ScriptEvent(type, value));
				else
					ev.Script = value;
			}
		}

		/// <summary>
		/// The event of the owner's default type, made when it has none yet; null when the owner
		/// has no default type.
		/// </summary>
		public ScriptEvent Default
		{
			get
			{
				ScriptEventType type = _owner == null ? ScriptEventType.None : _owner.DefaultEventType;
				if (type == ScriptEventType.None)
					return null;
				ScriptEvent ev = GetEvent(type);
				if (ev == null)
				{
					ev = new ScriptEvent(type, null);
					_events.Add(ev);
				}
				return ev;
			}
		}

		/// <summary>
		/// Adds an event, in place of the one like it when there is one.
		/// </summary>
		public void Add(ScriptEvent ev)
		{
			for (int i = 0; i < _events.Count; i++)
			{
				if (_events[i].IsLike(ev))
				{
					_events[i] = ev;
					return;
				}
			}
			_events.Add(ev);
		}

		public void Delete(string name)
		{
			_events.RemoveAll(ev => string.Equals(ev.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		public ScriptEvent GetEvent(ScriptEventType type)
		{
			foreach (ScriptEvent ev in _events)
				if (ev.Type == type && type != ScriptEventType.User)
					return ev;
			return null;
		}

		/// <summary>
		/// The event of that name (user events by theirs, system events by their type's).
		/// </summary>
		public ScriptEvent GetEvent(string name)
		{
			foreach (ScriptEvent ev in _events)
				if (string.Equals(ev.Name, name, StringComparison.OrdinalIgnoreCase))
					return ev;
			return null;
		}

		public ScriptEvent GetEventLike(ScriptEvent other)
		{
			foreach (ScriptEvent ev in _events)
				if (ev.IsLike(other))
					return ev;
			return null;
		}

		/// <summary>
		/// The event of that type when it has a script to run; null otherwise.
		/// </summary>
		public ScriptEvent GetValidEvent(ScriptEventType type)
		{
			ScriptEvent ev = GetEvent(type);
			return ev == null || string.IsNullOrEmpty(ev.Script) ? null : ev;
		}

		public ScriptInterruptType GetInterruptType(ScriptEventType type)
		{
			ScriptEvent ev = GetEvent(type);
			return ev == null ? ScriptInterruptType.None : (ScriptInterruptType)ev.GetExecInterruptType();
		}

		public bool HasScript()
		{
			foreach (ScriptEvent ev in _events)
				if (!string.IsNullOrEmpty(ev.Script))
					return true;
			return false;
		}

		public bool HasScript(string name)
		{
			ScriptEvent ev = GetEvent(name);
			return ev != null && !string.IsNullOrEmpty(ev.Script);
		}

		public bool HasScript(ScriptEventType type)
		{
			return GetValidEvent(type) != null;
		}

		/// <summary>
		/// Adds a line to the end of an event's script, making the event when needed.
		/// </summary>
		public void AppendActionToEvent(ScriptEventType type, string action)
		{
			string script = this[type];
			this[type] = string.IsNullOrEmpty(script) ? action : script.TrimEnd('\r', '\n') + "\r\n" + action;
		}

		/// <summary>
		/// Hands every script to the export so what the scripts name goes with the object.
		/// </summary>
		public void DiscoverExportDependencies(IScriptEventOwner owner, IExportDiscovery exportDiscovery)
		{
			foreach (ScriptEvent ev in _events)
				if (!string.IsNullOrEmpty(ev.Script))
					exportDiscovery.AddScript(ev.Script);
		}

		/// <summary>
		/// Counts the media the scripts name, under the owner's reference path.
		/// </summary>
		public void IncrementReferences(ProjectSys.MpsContext context)
		{
			if (context == null || _owner == null)
				return;
			foreach (ScriptEvent ev in _events)
				if (!string.IsNullOrEmpty(ev.Script))
					context.IncrementScriptReferences(ev.Script, _owner.GetRefPath());
		}

		/// <summary>
		/// The events stored, and each event the owner supports, made when it has none yet (as the
		/// editor's event menu lists them, with or without a script).
		/// </summary>
		public IEnumerator<ScriptEvent> GetEnumerator()
		{
			for (int type = 1; _owner != null && type < (int)ScriptEventType.User; type <<= 1)
				if ((_owner.SupportedEventTypes & (ScriptEventType)type) != 0 && GetEvent((ScriptEventType)type) == null)
					_events.Add(new ScriptEvent((ScriptEventType)type, string.Empty));
			return _events.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
