using System;
using PelteMex.AseActionCommon;

namespace PelteMex.AseActions
{
	/// <summary>
	/// One action the script editors offer: a built-in statement or a function, as the action
	/// store lists it. DataTag is what the code editor builds a line from.
	/// </summary>
	public class AseAction
	{
		public AseAction(string name, string description, string prototype, string uid, ActionCategory categories, ActionFlags flags, object dataTag)
		{
			Name = name;
			Description = description;
			Prototype = prototype;
			UID = uid;
			Categories = categories;
			Flags = flags;
			DataTag = dataTag;
		}

		public string Name { get; private set; }
		public string Description { get; private set; }
		public string Prototype { get; private set; }
		public string UID { get; private set; }
		public ActionCategory Categories { get; private set; }
		public ActionFlags Flags { get; private set; }
		public object DataTag { get; private set; }

		/// <summary>
		/// Marked by the user to be listed with the favourites.
		/// </summary>
		public bool IsFavorite { get; set; }

		/// <summary>
		/// The actions of the same name (overloads) this one is listed with.
		/// </summary>
		public AseActionGroup Group { get; internal set; }
	}
}
