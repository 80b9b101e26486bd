using System;
using System.Collections.Generic;

namespace PelteMex.AseActions
{
	/// <summary>
	/// The actions of one name (its overloads), listed as one entry; Action is the one shown.
	/// </summary>
	public class AseActionGroup
	{
		public AseActionGroup(AseAction action)
		{
			OverLoads = new List<AseAction>();
			Add(action);
		}

		public List<AseAction> OverLoads { get; private set; }

		public AseAction Action { get { return OverLoads.Count > 0 ? OverLoads[0] : null; } }

		public void Add(AseAction action)
		{
			OverLoads.Add(action);
			action.Group = this;
		}
	}
}
