using System;
using System.IO;
using System.Collections.Generic;

namespace PelteMex.TitanConverter
{
	/// <summary>
	/// This class represents a macro, used by a button for its
	/// actions.
	/// </summary>
	public class TitanMacro
	{
		private List<TitanAction> actionList;
		private int flags;
		private string name;

		/// <summary>
		/// The list of actions held by the macro.
		/// </summary>
		public List<TitanAction> ActionList
		{
			get
			{
				return actionList;
			}
			set
			{
				actionList = value;
			}
		}
		/// <summary>
		/// The number of actions in this macro.
		/// </summary>
		public int ActionCount
		{
			get
			{
				if (this.ActionList != null)
				{
					return this.ActionList.Count;
				}
				return 0;
			}
		}
		/// <summary>
		/// The flags associated with this macro.
		/// </summary>
		public int Flags
		{
			get
			{
				return flags;
			}
			set
			{
				flags = value;
			}
		}
		/// <summary>
		/// The name of the macro.
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}
		/// <summary>
		///	The default constructor.
		/// </summary>
		public TitanMacro()
        {
			this.ActionList = new List<TitanAction>();
			this.Flags = 0;
			this.Name = "";
        }
		/// <summary>
		/// Reads the Macro from a datafile
		/// </summary>
		/// <param name="br">A Binary Reader that is wrapping the datafile</param>
		/// <param name="version">The version of the datafile</param>
		public void Read(BinaryReader br, short version)
		{
			this.Name = TitanHelper.ReadPointerString(br);
			// Macro flags only exist in the file from version 119 on; earlier files leave Flags at
			// 0.
			if (version >= 119)
			{
				this.Flags = br.ReadInt32();
			}
			// The action count is a 16-bit value, so at most 32767 actions can be stored.
			short numActions = br.ReadInt16();
			this.ActionList = new List<TitanAction>(numActions);
			for (short i = 0; i < numActions; i++)
			{
				TitanAction newAction = new TitanAction();
				newAction.Read(br, version);
				this.ActionList.Add(newAction);
			}

		}
		/// <summary>
		/// Writes the macro into a datafile
		/// </summary>
		/// <param name="bw">A BinaryWriter wrapping a datafile</param>
		/// <param name="version">The version of the datafile</param>
		public void Write(BinaryWriter bw, short version)
		{
			TitanHelper.WritePointerString(bw, this.Name);
			if (version >= 119)
			{
				bw.Write(this.Flags);
			}
			// The count is cast to short, so a list longer than 32767 actions would not be
			// recorded correctly.
			bw.Write((short)this.ActionCount);
			if (this.ActionCount > 0)
			{
				foreach (TitanAction action in this.ActionList)
				{
					action.Write(bw, version);
				}
			}
		}
		/// <summary>
		/// Checks to see if this Macro is valid and warns if not
		/// </summary>
		/// <param name="version">The version of the datafile</param>
		/// <param name="skipWarnings">Whether or not to supress the warning messages</param>
		/// <returns>False if conversion cannot continue</returns>
		public bool Validate(short version, bool skipWarnings)
		{
			bool valid = true;
			// Non-zero flags cannot be stored before version 119, so this stops validation at once
			// without checking the actions.
			if ((version < 119) && (this.Flags != 0))
            {
				TitanBoard.AddWarning("No support for macro flags");
				return false;
            }
			if (this.ActionCount > 0)
			{
				foreach (TitanAction action in this.ActionList)
				{
					// With warnings suppressed the first invalid action ends the check; otherwise
					// every action is checked so all warnings are gathered.
					valid &= action.Validate(null, version, skipWarnings);
					if (!valid && skipWarnings)
					{
						return false;
					}
				}
			}
			return valid;
		}
	}
}
