/*
 * Describes a callable function: the object that owns it, its parameter and return descriptors,
 * and flags for variable arguments, an implicit 'this' first parameter and a context parameter.
 * Name and GetTypeName return null in this class and are virtual, so subclasses provide the
 * strings used by the UID and prototype builders. The context parameter, at index 1 with an
 * implicit 'this' and at index 0 without one, is left out of the UID and the prototype.
 * CheckLength also subtracts it from the expected argument count.
 */
using System;

namespace PelteMex.AseCore.Base
{
	public class AseFunctionInfo
	{
		protected object						_ownerObj;
		protected Type							_ownerType;
		protected AseParamInfo[]				_params;
		protected object						_tag;
		protected string						_description;
		protected AseActionCommon.ActionCategory	_categories;
		protected AseParamInfo					_returnParam;
        protected bool                          _isVarArg;
        /// <summary>
        /// When set, the first parameter stands for the receiver, and its type gives the owner name
        /// used in the UID.
        /// </summary>
        protected bool                          _implicitThis;
        /// <summary>
        /// When set, one parameter is a context argument that callers do not pass.
        /// </summary>
        protected bool                          _isContextFunc;

		public object Tag
		{
			get { return _tag; }
		}
		public virtual string Name
		{
			get { return null; }
		}
		public string Description
		{
			get { return _description; }
		}
		public virtual AseActionCommon.ActionCategory Categories
		{
			get { return _categories; }
		}
		public AseParamInfo ReturnParam
		{
			get { return _returnParam; }
		}
		public AseParamInfo[] Params
		{
			get { return _params;}
		}
        public bool IsVarArg
        {
            get { return _isVarArg; }
        }
        public bool ImplicitThis
        {
            get { return _implicitThis; }
        }
        public bool IsContextFunc
        {
            get { return _isContextFunc; }
        }
	
		public Type OwnerType
		{
			get { return _ownerType; }
		}

		public AseFunctionInfo()
		{
		}

		/// <summary>
		/// Each parameter is cloned, so the copy can change its parameters on its own, but the
		/// return parameter and owner object are shared by reference.
		/// </summary>
		public AseFunctionInfo(AseFunctionInfo info)
		{
			_ownerObj       = info._ownerObj;
			_ownerType      = info._ownerType;
			_tag            = info._tag;
			_description    = info._description;
			_categories     = info._categories;
			_returnParam    = info._returnParam;
            _isVarArg       = info._isVarArg;
            _implicitThis   = info._implicitThis;
            _isContextFunc  = info._isContextFunc;

            if (info._params != null)
            {
                _params = new AseParamInfo[info._params.Length];
                for(int i=0; i<_params.Length; i++)
				{
					_params[i] = info._params[i].Clone();
                }
            }
		}

		public AseFunctionInfo Clone()
		{
			return new AseFunctionInfo(this);
		}

		/// <summary>
		/// Builds the owner type name, then Name, then the type name of each parameter except the
		/// context one, joined by underscores; e.g. with an implicit 'this' and parameters (A, Ctx,
		/// B), the result is A's type name, Name, A's type name and B's type name.
		/// </summary>
		public virtual string GetUID()
		{
            Type ownerType = null;

            if (ImplicitThis) 
            {
                ownerType = _params[0].Type;
            }
            else if (_ownerObj != null) 
            {
                ownerType = _ownerObj.GetType();
            }

			string uid;
            if (ownerType != null) 
			{
				uid = ownerType.Name + "_" + Name;
			}
			else
			{
				uid = Name;
			}

			for (int i=0; i<_params.Length; i++)
			{
                // skip context function's 'this' param
                if (_isContextFunc && ((_implicitThis && i == 1) || (!_implicitThis && i == 0))) 
                {
                    continue;
                }

				uid += "_" + GetTypeName(_params[i].Type);
			}

			return uid;
		}

		/// <summary>
		/// Gives "Ret Name(T1 a, T2 b)" when types are included and a return parameter exists, and
		/// "Name(a, b)" otherwise, leaving out the context parameter.
		/// </summary>
		public virtual string GetPrototypeString(bool includeTypes)
		{
			string prototype;
			if (includeTypes && _returnParam != null)
			{
				prototype = GetTypeName(_returnParam.Type) + " " + Name + "(";
			}
			else
			{
				prototype = Name + "(";
			}

			int len = _params.Length;
            int  desLen = 0;
			for (int i=0; i<len; i++)
			{
                // skip context function's 'this' param
                if (_isContextFunc && ((_implicitThis && i == 1) || (!_implicitThis && i == 0))) 
                {
                    continue;
                }
				if (includeTypes) 
				{
                    // desLen counts only the parameters already written, so no stray comma appears
                    // when the skipped context parameter comes first.
                    if (desLen > 0)
                    {
                        prototype += ", ";
                    }
					prototype += GetTypeName(_params[i].Type) + " " + _params[i].Name;
				}
				else
				{
                    if (desLen > 0)
                    {
                        prototype += ", ";
                    }
                    prototype += _params[i].Name;
			}
                ++desLen;
            }

			prototype += ")";
			return prototype;
		}

		public virtual string GetTypeName(Type type)
		{
			return null;
		}

		/// <summary>
		/// The name is compared with ordinal, case-insensitive matching, and only after the
		/// argument count passes.
		/// </summary>
		public bool IsMatch(string funcName, int numParams)
		{
			if (!CheckLength(numParams))
			{
				return false;
			}

			return  String.Equals(Name, funcName, StringComparison.OrdinalIgnoreCase);
		}

        public bool IsMatch(int numParams)
        {
            return CheckLength(numParams);
        }

        /// <summary>
        /// The context parameter is not counted; e.g. three parameters with a context one expect
        /// two arguments, or at least two when the function takes variable arguments.
        /// </summary>
        protected bool CheckLength(int numParams)
        {
            int desiredLen = _params.Length;

            if (_isContextFunc)
            {
                --desiredLen;
            }

            if (_isVarArg)
            {
                if (numParams < desiredLen)
                {
                    return false;
                }
            }
            else if (numParams != desiredLen)
            {
                return false;
		}

            return true;
		}
	}
}
