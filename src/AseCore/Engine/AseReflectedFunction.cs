using System;
using System.Collections.Generic;
using System.Reflection;
using PelteMex.AseActionCommon;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Base;

namespace PelteMex.AseCore.Engine
{
	/// <summary>
	/// A script function made from a .NET method or property accessor: its parameters as the
	/// script sees them (the object worked on first, for an instance member; the context it runs
	/// in, for a method that asks for one), and the call itself.
	/// </summary>
	internal class AseReflectedFunction : AseFunctionInfo
	{
		private FunctionTable _table;
		private MethodInfo _method;
		private string _name;

		public AseReflectedFunction(FunctionTable table, MethodInfo method, ActionAttr attr, ActionAttr classAttr)
		{
			_table = table;
			_method = method;
			_ownerType = method.DeclaringType;
			_name = method.Name;
			if (method.IsSpecialName && (_name.StartsWith("get_") || _name.StartsWith("set_")))
				_name = (_name.StartsWith("get_") ? "Get" : "Set") + _name.Substring(4);
			_tag = attr.flags;
			_categories = attr.category != ActionCategory.None || classAttr == null ? attr.category : classAttr.category;
			_description = table.GetString(method.DeclaringType, attr.descriptionKey);

			List<AseParamInfo> list = new List<AseParamInfo>();
			_implicitThis = !method.IsStatic;
			if (_implicitThis)
			{
				ActionParam thisAttr = (ActionParam)Attribute.GetCustomAttribute(method, typeof(ActionParam), false);
				list.Add(new AseParamInfo(method.DeclaringType, thisAttr ?? new ActionParam(ActionParamType.This),
					thisAttr != null && thisAttr.Name != null ? thisAttr.Name : "object",
					thisAttr == null ? null : table.GetString(method.DeclaringType, thisAttr.DescriptionC)));
			}
			ParameterInfo[] parameters = method.GetParameters();
			for (int i = 0; i < parameters.Length; i++)
			{
				ParameterInfo p = parameters[i];
				ActionParam paramAttr = (ActionParam)Attribute.GetCustomAttribute(p, typeof(ActionParam), false);
				if (i == 0 && typeof(AseContext).IsAssignableFrom(p.ParameterType))
					_isContextFunc = true;
				if (i == parameters.Length - 1 && Attribute.IsDefined(p, typeof(ParamArrayAttribute)))
					_isVarArg = true;
				list.Add(new AseParamInfo(p.ParameterType, paramAttr,
					paramAttr != null && paramAttr.Name != null ? paramAttr.Name : p.Name,
					paramAttr == null ? null : table.GetString(method.DeclaringType, paramAttr.DescriptionC),
					p.IsOptional || (_isVarArg && i == parameters.Length - 1)));
			}
			_params = list.ToArray();
			_returnParam = new AseParamInfo(method.ReturnType, null, "result");
		}

		public override string Name { get { return _name; } }

		public override string GetTypeName(Type type)
		{
			return _table.GetTypeName(type);
		}

		public MethodInfo Method { get { return _method; } }

		/// <summary>
		/// The index in Params of the parameter script argument argIdx goes to.
		/// </summary>
		private int ParamIndex(int argIdx)
		{
			if (!_isContextFunc)
				return argIdx;
			int contextIdx = _implicitThis ? 1 : 0;
			return argIdx >= contextIdx ? argIdx + 1 : argIdx;
		}

		/// <summary>
		/// How well the values fit the parameters: -1 when one cannot be turned into its
		/// parameter's type (or the context is of the wrong kind), else the number that fit
		/// without a change.
		/// </summary>
		public int Fit(AseContext context, object[] args)
		{
			if (_isContextFunc && !_params[_implicitThis ? 1 : 0].Type.IsInstanceOfType(context))
				return -1;
			int score = 0;
			for (int i = 0; i < args.Length; i++)
			{
				int p = Math.Min(ParamIndex(i), _params.Length - 1);
				Type type = _params[p].Type;
				if (_isVarArg && p == _params.Length - 1)
					type = type.GetElementType();
				object arg = args[i];
				bool isThis = _implicitThis && i == 0;
				if (arg != null && type.IsInstanceOfType(arg))
					score++;
				else if (!context.CanConvertType(arg, arg == null ? null : arg.GetType(), isThis, type))
					return -1;
				else if (isThis && !IsThisOfType(context, arg, type))
					return -1;
			}
			return score;
		}

		/// <summary>
		/// Whether the object an action is called on (as named by the script) is of the kind the
		/// action is for: a name can only be told apart by what it names.
		/// </summary>
		private static bool IsThisOfType(AseContext context, object arg, Type type)
		{
			try
			{
				object converted = context.ConvertType(arg, arg == null ? null : arg.GetType(), true, type);
				return converted == null || type.IsInstanceOfType(converted);
			}
			catch (AseScriptException)
			{
				return false;
			}
		}

		/// <summary>
		/// Calls the method with the values turned into its parameters' types. An exception the
		/// method throws comes out as it is.
		/// </summary>
		public object Invoke(AseContext context, object[] args)
		{
			ParameterInfo[] parameters = _method.GetParameters();
			object[] callArgs = new object[parameters.Length];
			object target = null;
			int arg = 0;
			if (_implicitThis)
				target = Convert(context, args[arg++], _method.DeclaringType, true);
			for (int p = 0; p < parameters.Length; p++)
			{
				Type type = parameters[p].ParameterType;
				if (p == 0 && _isContextFunc)
					callArgs[p] = context;
				else if (_isVarArg && p == parameters.Length - 1)
				{
					Type elemType = type.GetElementType();
					Array rest = Array.CreateInstance(elemType, Math.Max(0, args.Length - arg));
					for (int i = 0; i < rest.Length; i++)
						rest.SetValue(Convert(context, args[arg++], elemType, false), i);
					callArgs[p] = rest;
				}
				else if (arg < args.Length)
					callArgs[p] = Convert(context, args[arg++], type, false);
				else
					callArgs[p] = parameters[p].IsOptional ? parameters[p].DefaultValue : null;
			}
			try
			{
				return _method.Invoke(target, callArgs);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		private static object Convert(AseContext context, object value, Type type, bool isThis)
		{
			if (value != null && type.IsInstanceOfType(value))
				return value;
			return context.ConvertType(value, value == null ? null : value.GetType(), isThis, type);
		}
	}
}
