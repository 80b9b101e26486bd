using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Windows.Forms;

using PelteMex.Atom;

namespace PelteMex.AtlasUI
{
	/// <summary>
	/// Allows system dialogs to be loaded or unloaded.  The factory uses reflection to load candidate
	/// system dialogs.  The GetSystemDialog is used to get a specific system dialog but only if it has
	/// been loaded via LoadSystemDialog();
	/// </summary>
	public class SystemDialogFactory : PelteMex.Interfaces.ISystemDialogFactory
	{
		/// <summary>
		/// Both maps are built together by BuildMaps, so a null check on this one stands for both;
		/// each maps a type to the constructor used to create its editor or dialog.
		/// </summary>
		private Dictionary<Type, ConstructorInfo> _atomTypeToEditorTypeMap;
		private Dictionary<Type, ConstructorInfo> _dialogTypeToConstructorMap;
		/// <summary>
		/// The Windows-form dialogs, by the interface they implement, made with no arguments where
		/// no atom dialog implements that interface.
		/// </summary>
		private Dictionary<Type, ConstructorInfo> _formDialogTypeToConstructorMap;

		/// <summary>
		/// Implements the interface Common.ISystemDialogFactory
		/// </summary>
		/// <param name="mainWindow">The main window...may be different from the one you pass in</param>
		/// <param name="display">Does the caller intend to call the Show method??</param>
		/// <returns>Ref to the sys dlg, null if the requested sys dialog isn't loaded</returns>
		public T GetSystemDialog<T>(PelteMex.Interfaces.IMainWindow mainWindow, bool display)
			where T : PelteMex.Interfaces.IAtomSystemDialog
		{
			// Maps are built lazily on first use with whichever main window is passed first; later
			// calls reuse them.
			if (_atomTypeToEditorTypeMap == null)
				BuildMaps(mainWindow);

			ConstructorInfo constructor;
			// Keyed by the dialog's IAtomSystemDialog-derived interface, not its class, so T must
			// be that interface; an unknown T yields default(T), which is null for reference
			// types.
			if (!_dialogTypeToConstructorMap.TryGetValue(typeof(T), out constructor))
			{
				if (_formDialogTypeToConstructorMap.TryGetValue(typeof(T), out constructor))
					return (T)constructor.Invoke(new object[0]);
				return default(T);
			}

			// Argument order must match the (IMainWindow, bool) constructor selected in BuildMaps.
			return (T)constructor.Invoke(new object[]{mainWindow, display});
		}

		/// <summary>
		/// Returns an IAtomModifyMenu that is indicated to the compiler by the atom's type.  If there
		/// is not a IAtomModifyMenu for the given atom type, we return a null reference.
		/// </summary>
		/// <param name="mainWindow">The main window...may be different from the one you pass in</param>
		/// <param name="atom">The atom you want an editor for</param>
		/// <returns></returns>
		public PelteMex.Interfaces.IAtomModifyMenu GetEditor(PelteMex.Interfaces.IMainWindow mainWindow, PelteMex.Interfaces.IAtom atom)
		{
			if (_atomTypeToEditorTypeMap == null)
				BuildMaps(mainWindow);

			ConstructorInfo constructor;
			// Lookup is by exact runtime type; a subclass of a mapped atom type finds no editor
			// and gets null.
			if (!_atomTypeToEditorTypeMap.TryGetValue(atom.GetType(), out constructor))
				return null;

			// Matches the (IMainWindow, bool, IAtom) constructor; display is always true here.
			return (PelteMex.Interfaces.IAtomModifyMenu)constructor.Invoke(new object[]{mainWindow, true, atom});
		}

		private void BuildMaps(PelteMex.Interfaces.IMainWindow mainWindow)
		{
			// First load all of the configuration stuff for AtlasUI, setting the ApplicationBase
			// to the executing assembly's directory allows the app domain to find all the right dependencies
			AppDomainSetup ads = new AppDomainSetup();
			Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
			string executingAssemblyLocation = Path.GetDirectoryName(executingAssembly.Location);
			ads.ApplicationBase = executingAssemblyLocation;

			// Types are discovered in a separate domain so that it can be discarded by
			// AppDomain.Unload once the lists are read.
			AppDomain otherDomain = AppDomain.CreateDomain("PelteMex.Interfaces.ModifyReflectionHelper", AppDomain.CurrentDomain.Evidence, ads);

			Uri uri = new Uri(executingAssembly.EscapedCodeBase);

			// ModifyReflectionHelper is [Serializable], so it is copied back by value; its Type
			// lists are still readable after the domain is unloaded.
			ModifyReflectionHelper helper = (ModifyReflectionHelper)otherDomain.CreateInstanceFromAndUnwrap(
				uri.LocalPath, "PelteMex.AtlasUI.ModifyReflectionHelper");

			_atomTypeToEditorTypeMap = new Dictionary<Type, ConstructorInfo>(helper.AtomModifyTypes.Count);
			_dialogTypeToConstructorMap = new Dictionary<Type, ConstructorInfo>(helper.SystemDialogTypes.Count);
			_formDialogTypeToConstructorMap = new Dictionary<Type, ConstructorInfo>();

			// Iterate over the discovered IAtomModifyMenu implementing types...
			foreach (Type type in helper.AtomModifyTypes)
			{
				// with a type...get constructors, 2 possibilities...
				// 1: a single main window parameter constructor...used to get info lists of that menu
				// 2: a triplet constructor of (mainWindow, display, atom) so the menu can modify the atom instance.
				ConstructorInfo[] constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance);
				
				// If several constructors match, the last one found wins; c stays null if none has
				// the three-parameter shape, and that null is stored in the map.
				ConstructorInfo c = null;
				ConstructorInfo constructorTakingMainWindow = null;
				foreach (ConstructorInfo constructor in constructors)
				{
					ParameterInfo[] parameters = constructor.GetParameters();
					if (parameters.Length == 1)
					{
						if (ImplementsInterface(parameters[0].ParameterType, typeof(PelteMex.Interfaces.IMainWindow)))
							constructorTakingMainWindow = constructor;
					}
					else if (parameters.Length == 3 &&	// You'd think type info would be enough to identify a ctor (hence maps)
						ImplementsInterface(parameters[0].ParameterType, typeof(PelteMex.Interfaces.IMainWindow)) && // Dealing with assemblies, we can't but interface types for equality, thus Equals(Type) doesn't work.
						parameters[1].ParameterType.Equals(typeof(bool)) &&
						ImplementsInterface(parameters[2].ParameterType, typeof(PelteMex.Interfaces.IAtom))) // A flavor of IAtom that is a WordMode member
					{
						c = constructor;
					}
				}

				// Every modify-menu type needs a public single IMainWindow constructor; if none
				// exists this call throws a NullReferenceException.
				PelteMex.Interfaces.IAtomModifyMenu instance = (PelteMex.Interfaces.IAtomModifyMenu)constructorTakingMainWindow.Invoke(
					new object[]{mainWindow});

				// Now that we have a menu for the class at hand...pick out all it's supported types...
				// and set them up in the types to constructors maps
				foreach(Type modifiedType in instance.AtomTypesModified)
				{
					// Dictionary.Add throws if two menus claim the same atom type.
					_atomTypeToEditorTypeMap.Add(modifiedType, c);
				}
				instance.Dispose();
			}

			// with sys dlg types, we need to get the constructor with the proper param signature.  Since 
			// these sys dlgs are intended to be loaded and unloaded, we also have to get the AtomWindowUser
			// interface that they implement so we can have a map on the proper type.
			foreach(Type type in helper.SystemDialogTypes)
			{
				// with a type...get the constructor of (mainWindow, display)
				ConstructorInfo [] constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance);
				ConstructorInfo constructor = null;
				ConstructorInfo formConstructor = null;
				Type userType = null;

				// The last (IMainWindow, bool) constructor wins.
				for (int idx = 0; idx < constructors.Length; idx++)
				{
					ParameterInfo[] parameters = constructors[idx].GetParameters();
					if (parameters.Length == 2 &&	// You'd think type info would be enough to identify a ctor (hence maps)
						ImplementsInterface(parameters[0].ParameterType, typeof(PelteMex.Interfaces.IMainWindow)) && // Dealing with assemblies, we can't but interface types for equality, thus Equals(Type) doesn't work.
						parameters[1].ParameterType.Equals(typeof(bool)))
					{
						constructor = constructors[idx];
					}
					else if (parameters.Length == 0)
						formConstructor = constructors[idx];
				}

				// All parts build into one assembly, so the Windows-form dialogs are found too;
				// those with no constructor of their own shape or without arguments are not made here.
				if (constructor == null && formConstructor == null)
					continue;

				// Must rely on this AtomWindowUser being the correct type
				// Interfaces are implemented by (currently) system dialogs only

				for (int idx = 0; idx < type.GetInterfaces().Length; idx++)
				{
					// Each interface whose own interfaces include IAtomSystemDialog becomes a key
					// (the string picker is the number picker too); IAtomSystemDialog itself is
					// not matched because it does not implement itself.
					if(ImplementsInterface(type.GetInterfaces()[idx], typeof(PelteMex.Interfaces.IAtomSystemDialog)))
					{
						userType = type.GetInterfaces()[idx];
						// Two dialogs sharing one interface throw.
						if (constructor == null)
							_formDialogTypeToConstructorMap[userType] = formConstructor;
						else
							_dialogTypeToConstructorMap.Add(userType, constructor);
					}
				}
			}

			AppDomain.Unload(otherDomain);
		}

		internal static bool ImplementsInterface(Type classToCheck, Type interfaceToCompare)
		{
			// Non-public types always return false, so internal dialogs and editors are never
			// discovered.
			if (classToCheck.IsPublic)
			{
				Type[] interfaces = classToCheck.GetInterfaces();
				for (int idx = 0; idx < interfaces.Length; idx++)
				{
					// Only exact interface identity counts; a type that merely derives from the
					// class implementing the interface still passes, since GetInterfaces includes
					// inherited interfaces.
					if (interfaceToCompare.Equals(interfaces[idx]))
						return true;
				}
			}            
            return false;
		}

		/// <summary>
		/// IPlugIn member called during registration
		/// </summary>
		public void Initialize(PelteMex.Interfaces.IMainWindow mainWindow)
		{
			// Registration builds the maps early; the Get methods build them on demand if this was
			// skipped.
			if (_atomTypeToEditorTypeMap == null)
				BuildMaps(mainWindow);
		}
	}
}
