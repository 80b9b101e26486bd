namespace PelteMex.Core
{
	/// <summary>
	/// A nullable reference struct. Generics require that the parameter be a value-type. This
	/// struct get around that by wrapping an object in a value-type. 
	/// </summary>
	/// <typeparam name="T">The type of reference.</typeparam>
	public struct NullableRef<T>
	{
		/// <summary>
		/// _set records whether Value was ever assigned, so assigning default(T) or null still
		/// counts as having a value.
		/// </summary>
		private T _obj;
		private bool _set;

		/// <summary>
		/// Gets or sets the underling referenced value;
		/// </summary>
		public T Value
		{
			get
			{
				return _obj;
			}
			set
			{
				_obj = value;
				_set = true;
			}
		}

		/// <summary>
		/// Gets a value indicating if the value has been set.
		/// </summary>
		public bool HasValue
		{
			get
			{
				return _set;
			}
		}

		/// <summary>
		/// Returns the struct to its unset state, the same state as default(NullableRef&lt;T&gt;).
		/// </summary>
		public void Reset()
		{
			this._obj = default(T);
			this._set = false;
		}
	}
}
