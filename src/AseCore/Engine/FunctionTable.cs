using System;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using PelteMex.AseActionCommon;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Base;

namespace PelteMex.AseCore.Engine
{
	/// <summary>
	/// The functions scripts can call, found by reflection on the classes added: every public
	/// method or property accessor that carries an ActionAttr (and not ActionAttr(true)). A
	/// property X gives GetX(object) and SetX(object, value); an instance method takes the object
	/// it works on as its first argument. Names match without regard to case, and several
	/// functions may share a name and argument count: the one whose parameters the values fit is
	/// called.
	/// </summary>
	public class FunctionTable : IAseFunctionInfoStore
	{
		private List<AseReflectedFunction> _functions = new List<AseReflectedFunction>();
		private Dictionary<string, List<AseReflectedFunction>> _byName = new Dictionary<string, List<AseReflectedFunction>>(StringComparer.OrdinalIgnoreCase);
		private Dictionary<Type, string> _typeNames = new Dictionary<Type, string>();
		private Dictionary<Type, ResourceManager> _resources = new Dictionary<Type, ResourceManager>();

		/// <summary>
		/// Adds the actions of a class. With declaredOnly, members the class inherits are left to
		/// the class that declares them. typeInfo names the class to script writers.
		/// </summary>
		public void Add(Type type, bool declaredOnly, AseTypeInfo typeInfo)
		{
			if (typeInfo != null)
				_typeNames[type] = typeInfo.Name;
			ActionAttr classAttr = (ActionAttr)Attribute.GetCustomAttribute(type, typeof(ActionAttr), false);
			BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance;
			if (declaredOnly)
				flags |= BindingFlags.DeclaredOnly;
			foreach (MethodInfo method in type.GetMethods(flags))
			{
				ActionAttr attr = (ActionAttr)Attribute.GetCustomAttribute(method, typeof(ActionAttr), false);
				if (attr == null || attr.Ignore || IsListedOverride(method))
					continue;
				AseReflectedFunction function = new AseReflectedFunction(this, method, attr, classAttr);
				_functions.Add(function);
				List<AseReflectedFunction> list;
				if (!_byName.TryGetValue(function.Name, out list))
					_byName[function.Name] = list = new List<AseReflectedFunction>();
				list.Add(function);
			}
		}

		/// <summary>
		/// The first function of that name taking that many arguments, or null.
		/// </summary>
		public AseFunctionInfo FindFunction(string funcName, int numParams)
		{
			foreach (AseReflectedFunction function in FindFunctions(funcName, numParams))
				return function;
			return null;
		}

		internal List<AseReflectedFunction> FindFunctions(string funcName, int numParams)
		{
			List<AseReflectedFunction> found = new List<AseReflectedFunction>();
			List<AseReflectedFunction> list;
			if (funcName != null && _byName.TryGetValue(funcName, out list))
				foreach (AseReflectedFunction function in list)
					if (function.IsMatch(numParams))
						found.Add(function);
			return found;
		}

		public void EnumFunctions(AseFunctionEnumDelegate callback)
		{
			foreach (AseReflectedFunction function in _functions)
				callback(function);
		}

		/// <summary>
		/// The name script writers know a type by.
		/// </summary>
		public string GetTypeName(Type type)
		{
			string name;
			if (type == null || type == typeof(object))
				return "value";
			if (_typeNames.TryGetValue(type, out name))
				return name;
			if (type == typeof(void))
				return "nothing";
			if (type == typeof(string))
				return "text";
			if (type == typeof(bool))
				return "boolean";
			if (type.IsPrimitive || type == typeof(decimal))
				return "number";
			if (typeof(AseListVar).IsAssignableFrom(type))
				return "list";
			if (typeof(AseTableVar).IsAssignableFrom(type))
				return "table";
			if (type.IsArray)
				return GetTypeName(type.GetElementType()) + "...";
			if (typeof(AseType).IsAssignableFrom(type) && type.Name.StartsWith("Ase"))
				return type.Name.Substring(3);
			return type.Name;
		}

		/// <summary>
		/// The text of a resource key, from the resources of the class the action is declared in
		/// (PelteMex.X.Class reads PelteMex.AtlasCore.X.Class); null when there is none.
		/// </summary>
		internal string GetString(Type type, string key)
		{
			if (string.IsNullOrEmpty(key))
				return null;
			ResourceManager manager;
			if (!_resources.TryGetValue(type, out manager))
			{
				string name = type.FullName;
				if (name.StartsWith("PelteMex."))
					name = "PelteMex.AtlasCore." + name.Substring("PelteMex.".Length);
				manager = type.Assembly.GetManifestResourceInfo(name + ".resources") != null ? new ResourceManager(name, type.Assembly) : null;
				_resources[type] = manager;
			}
			try
			{
				return manager == null ? null : manager.GetString(key);
			}
			catch (MissingManifestResourceException)
			{
				return null;
			}
		}

		/// <summary>
		/// True for an override of a member that is itself an action, so it is listed only once.
		/// </summary>
		private static bool IsListedOverride(MethodInfo method)
		{
			MethodInfo baseMethod = method.GetBaseDefinition();
			return baseMethod.DeclaringType != method.DeclaringType && Attribute.IsDefined(baseMethod, typeof(ActionAttr), false);
		}
	}
}
