namespace PelteMex.WinControls
{
	/// <summary>
	/// A strongly-typed resource class, for looking up localized strings, etc.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCode( "System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0" )]
	[System.Diagnostics.DebuggerNonUserCode()]
	public class Resources
	{
		private static System.Resources.ResourceManager resourceMan;

		private static System.Globalization.CultureInfo resourceCulture;

		internal Resources()
		{
		}

		/// <summary>
		/// Returns the cached ResourceManager instance used by this class.
		/// </summary>
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Advanced )]
		public static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if ( resourceMan == null )
				{
					resourceMan = new System.Resources.ResourceManager( "PelteMex.WinControls.Resources", typeof( Resources ).Assembly );
				}
				return resourceMan;
			}
		}

		/// <summary>
		/// Overrides the current thread's CurrentUICulture property for all
		/// resource lookups using this strongly typed resource class.
		/// </summary>
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Advanced )]
		public static System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		public static System.Drawing.Bitmap color_hue
		{
			get
			{
				return (System.Drawing.Bitmap)ResourceManager.GetObject( "color_hue", resourceCulture );
			}
		}

		public static System.Drawing.Bitmap cursor_gadget_placement
		{
			get
			{
				return (System.Drawing.Bitmap)ResourceManager.GetObject( "cursor_gadget_placement", resourceCulture );
			}
		}

		public static System.Drawing.Bitmap cursor_move_arrow
		{
			get
			{
				return (System.Drawing.Bitmap)ResourceManager.GetObject( "cursor_move_arrow", resourceCulture );
			}
		}

		public static System.Drawing.Bitmap cursor_symbol_placement
		{
			get
			{
				return (System.Drawing.Bitmap)ResourceManager.GetObject( "cursor_symbol_placement", resourceCulture );
			}
		}
	}
}
