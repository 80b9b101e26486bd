using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections.ObjectModel;

namespace PelteMex.AtlasUI
{
	/// <summary>
	/// This class is intended to be constructed in a seperate app domain.  It's job is
	/// to read the type lists of all files that are designated by us to contain IAtomModifyMenu
	/// implementing classes and IAtomSystemDialog implementing classes.
	/// </summary>
	[Serializable] public sealed class ModifyReflectionHelper
	{
		private List<Type> _atomModifyTypes = new List<Type>();
		private List<Type> _systemDialogTypes = new List<Type>();

		public ModifyReflectionHelper()
		{
			string thisAssembly = Assembly.GetExecutingAssembly().CodeBase;
			Uri urlAssemblyDirectory = new Uri(new Uri(thisAssembly), ".");

			List<String> files = new List<string>();
			// The list holds only this assembly, so discovery is limited to types defined here.
			files.Add(new Uri(thisAssembly).LocalPath);

			Type atomModifyType = typeof(PelteMex.Interfaces.IAtomModifyMenu);
			Type atomSystemDialogType = typeof(PelteMex.Interfaces.IAtomSystemDialog);

			foreach (string file in files)
			{
				try
				{
					// LoadFile loads into the helper's own domain; the loaded assembly goes away
					// when that domain is unloaded.
					Assembly asm = Assembly.LoadFile(file);

					foreach (Type type in asm.GetTypes())
					{
						// Only classes are considered; a type implementing both interfaces is
						// recorded as a modify menu only, because of the else-if.
						if (type.IsClass)
						{
							if (SystemDialogFactory.ImplementsInterface(type, atomModifyType))
							{
								_atomModifyTypes.Add(type);
							}
							else if (SystemDialogFactory.ImplementsInterface(type, atomSystemDialogType))
							{
								_systemDialogTypes.Add(type);
							}
						}
					}
				}
				catch (ReflectionTypeLoadException e)
				{
					// Skip it
					foreach (Exception ex in e.LoaderExceptions)
					{
					}
				}
				catch (BadImageFormatException)
				{
					// Skip it
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Read-only views over the internal lists.
		/// </summary>
		public ReadOnlyCollection<Type> SystemDialogTypes
		{get{return _systemDialogTypes.AsReadOnly();}}

		public ReadOnlyCollection<Type> AtomModifyTypes
		{get{return _atomModifyTypes.AsReadOnly();}}
	}
}
