using System;

namespace PelteMex.AseActionCommon
{
	/// <summary>
	/// Marks a class, method or property accessor as a script action. On a class it gives the
	/// default category and the description of the type itself; on a member it gives the action's
	/// flags, its description resource key and, optionally, its categories. ActionAttr(true) marks a
	/// member that must not be listed as an action (for example an override of a listed one).
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor, AllowMultiple = false, Inherited = false)]
	public class ActionAttr : Attribute
	{
		public ActionFlags flags;
		public string descriptionKey;
		public ActionCategory category;
		public bool CanRename;

		public ActionAttr()
		{
		}

		public ActionAttr(bool ignore)
		{
			Ignore = ignore;
		}

		public ActionAttr(string descriptionKey)
		{
			this.descriptionKey = descriptionKey;
		}

		public ActionAttr(object flags, string descriptionKey)
		{
			this.flags = flags is ActionFlags ? (ActionFlags)flags : 0;
			this.descriptionKey = descriptionKey;
		}

		public ActionAttr(object flags, string descriptionKey, ActionCategory category)
			: this(flags, descriptionKey)
		{
			this.category = category;
		}

		/// <summary>
		/// The third argument is a class description key, used when the attribute stands on a
		/// class.
		/// </summary>
		public ActionAttr(object flags, string descriptionKey, string classDescriptionKey, ActionCategory category)
			: this(flags, descriptionKey, category)
		{
			ClassC = classDescriptionKey;
		}

		/// <summary>
		/// True for members that are not to be listed as actions.
		/// </summary>
		public bool Ignore { get; set; }

		public ActionFlags Flags { get { return flags; } set { flags = value; } }

		public string DescriptionC { get { return descriptionKey; } set { descriptionKey = value; } }

		/// <summary>
		/// Description key of the class the attribute stands on.
		/// </summary>
		public string ClassC { get; set; }

		public ActionCategory Category { get { return category; } set { category = value; } }
	}
}
