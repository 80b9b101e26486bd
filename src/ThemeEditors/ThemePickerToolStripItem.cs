/*
 * Hosts the theme picker controls inside tool strips and drop-down menus. Each host builds its
 * picker in its constructor and hooks the picker's selection event when it subscribes the
 * control's events. It then re-raises the selection with the same payload and hides the menu chain
 * through CloseTopMenu. The shared base colors the hosted control to match the owning strip's
 * renderer and finds the outermost strip to hide. ButtonLayoutPicker, a grid of button layout
 * images keyed by SmartSymLayout, and its host are also defined here.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace PelteMex.ThemeEditors
{
	public class ThemePickerToolStripItem : ToolStripControlHost
	{
		/// <summary>
		/// The hosted control is fixed at construction, and each subclass passes in its own freshly
		/// built picker.
		/// </summary>
		public ThemePickerToolStripItem( Control c ) : base( c ) { }

		/// <summary>
		/// Fix control background so it isn't black
		/// </summary>
		/// <param name="e"></param>
		protected override void OnOwnerChanged( EventArgs e )
		{
			// Runs whenever the item moves to another strip. With a ToolStripProfessionalRenderer
			// the hosted control takes the drop-down background color; with any other renderer its
			// color is left unchanged. Focus is requested in both cases once an owner exists.
			ToolStrip owner = this.Owner;
			if ( owner != null )
			{
				ToolStripProfessionalRenderer r = owner.Renderer as ToolStripProfessionalRenderer;
				if ( r != null )
					Control.BackColor = r.ColorTable.ToolStripDropDownBackground;
				this.Focus();
			}
		}

		/// <summary>
		/// Walks up the OwnerItem chain and keeps the Owner of the last item reached. Example: a
		/// picker sits in a drop-down opened from item A, and A sits on strip S with no OwnerItem;
		/// the loop sets the target to S and stops, so S is hidden. With no OwnerItem the picker's
		/// own Owner is hidden, and with no owner at all nothing happens.
		/// </summary>
		public void CloseTopMenu()
		{
			ToolStrip topTopMenu = this.Owner;

			ToolStripItem curItem = OwnerItem;
			while ( curItem != null )
			{
				topTopMenu = curItem.Owner;
				curItem = curItem.OwnerItem;
			}

			if ( topTopMenu != null )
				topTopMenu.Hide();
		}
	}

	public class ThemeSubClassPickerToolStripItem : ThemePickerToolStripItem
	{
		public event ItemSelectedEvent ItemSelected;

		public ThemeSubClassPickerToolStripItem( Graphics g, PelteMex.Themes.Theme theme, PelteMex.Themes.ThemeClass themeClass, PelteMex.Themes.ThemeSubClassGroup[] groups )
			: base( new ThemeSubClassPicker( g, theme, themeClass, groups ) )
		{}

		public ThemeSubClassPickerToolStripItem( Graphics g, PelteMex.Themes.Theme theme, PelteMex.Themes.ThemeClass themeClass, int ctrlWidth, PelteMex.Themes.ThemeSubClassGroup[] groups )
			: base( new ThemeSubClassPicker( g, theme, themeClass, ctrlWidth, groups ) )
		{
			// Only this constructor clears the item's margin and padding. The constructor without
			// ctrlWidth keeps the tool strip defaults.
			Margin = Padding.Empty;
			Padding = Padding.Empty;
		}

		/// <summary>
		/// Accessor to the picker control contained by this tool strip item
		/// </summary>
		public ThemeSubClassPicker PickerControl
		{
			get
			{
				// Yields null if the hosted control is not a ThemeSubClassPicker; both
				// constructors pass one.
				return this.Control as ThemeSubClassPicker;
			}
		}

		protected void OnItemSelected( PelteMex.Themes.ThemeSubClassId id )
		{
			// The menu chain is hidden before handlers run, so a handler sees the menu already
			// closed.
			CloseTopMenu();
			if ( ItemSelected != null )
				ItemSelected( id );
		}

		protected override void OnSubscribeControlEvents( Control control )
		{
			// ToolStripControlHost calls this when it takes the control. This is where the
			// picker's ItemSelected is routed to OnItemSelected.
			base.OnSubscribeControlEvents( control );
			PickerControl.ItemSelected += new ThemeSubClassPicker.ItemSelectedEvent( OnItemSelected );
		}

		protected override void OnUnsubscribeControlEvents( Control control )
		{
			base.OnUnsubscribeControlEvents( control );
			// Removing a freshly created delegate works because delegates compare equal when their
			// target and method match.
			PickerControl.ItemSelected -= new ThemeSubClassPicker.ItemSelectedEvent( OnItemSelected );
		}

		public delegate void ItemSelectedEvent( PelteMex.Themes.ThemeSubClassId id );
	}

	public class ThemeColorPickerToolStripItem : ThemePickerToolStripItem
	{
		/// <summary>
		/// Both events use the same delegate type. ItemSelected also hides the menu chain, and
		/// ItemChanged does not.
		/// </summary>
		public event ItemSelectedEvent ItemSelected;
		public event ItemSelectedEvent ItemChanged;

		public ThemeColorPickerToolStripItem( PelteMex.Themes.Theme theme ) : base( new ThemeColorPicker( theme ) ) { }

		public ThemeColorPickerToolStripItem( PelteMex.Themes.Theme theme, int ctrlWidth ) : base( new ThemeColorPicker( theme, ctrlWidth ) ) { }

		public ThemeColorPickerToolStripItem( PelteMex.Themes.Theme theme, bool showStdColors ) : base( new ThemeColorPicker( theme, showStdColors ) ) { }

		public ThemeColorPickerToolStripItem( PelteMex.Themes.Theme theme, bool showStdColors, int ctrlWidth )
			: base( new ThemeColorPicker( theme, showStdColors, ctrlWidth ) ) { }

		public ThemeColorPickerToolStripItem( PelteMex.Themes.Theme theme, Color[] stdColors ) : base( new ThemeColorPicker( theme, stdColors ) ) { }

		public ThemeColorPickerToolStripItem( PelteMex.Themes.Theme theme, Color[] stdColors, int ctrlWidth )
			: base( new ThemeColorPicker( theme, stdColors, ctrlWidth ) ) {}

		/// <summary>
		/// Accessor to the picker control contained by this tool strip item
		/// </summary>
		public ThemeColorPicker PickerControl
		{
			get
			{
				return this.Control as ThemeColorPicker;
			}
		}


        /// <summary>
        /// Unlike the other hosts, the color host raises ItemSelected first and hides the menu
        /// afterwards. Handlers therefore run while the menu is still open.
        /// </summary>
        protected void OnItemSelected(PelteMex.Themes.ThemeColorRef colorRef, Color actualColor)
        {
            if (ItemSelected != null)
            {
                ItemSelected(colorRef, actualColor);
            }
			CloseTopMenu();
        }

        /// <summary>
        /// ItemChanged is forwarded without closing the menu, so the picker can report changes
        /// while it stays open.
        /// </summary>
        protected void OnItemChanged(PelteMex.Themes.ThemeColorRef colorRef, Color actualColor)
        {
            if (ItemChanged != null)
            {
                ItemChanged(colorRef, actualColor);
            }
        }

		protected override void OnSubscribeControlEvents( Control control )
		{
			base.OnSubscribeControlEvents( control );
			// Both picker events share one delegate type, so both color handlers receive the
			// ThemeColorRef together with the resolved Color.
			PickerControl.ItemSelected += new ThemeColorPicker.ItemSelectedEvent( OnItemSelected );
			PickerControl.ItemChanged += new ThemeColorPicker.ItemSelectedEvent( OnItemChanged );
		}

		protected override void OnUnsubscribeControlEvents( Control control )
		{
			base.OnUnsubscribeControlEvents( control );
			PickerControl.ItemSelected -= new ThemeColorPicker.ItemSelectedEvent( OnItemSelected );
			PickerControl.ItemChanged -= new ThemeColorPicker.ItemSelectedEvent( OnItemChanged );
		}

		public delegate void ItemSelectedEvent( PelteMex.Themes.ThemeColorRef colorRef, Color actualColor );
	}

	public class ThemeShapePickerToolStripItem : ThemePickerToolStripItem
	{
		public event ItemSelectedEvent ItemSelected;

		/// <summary>
		/// The Graphics is handed to ThemeShapePicker, which uses it to render the shape previews
		/// while it is being built.
		/// </summary>
		public ThemeShapePickerToolStripItem( Graphics g, PelteMex.Themes.Theme theme )
			: base( new ThemeShapePicker( g, theme ) ) {}

		public ThemeShapePickerToolStripItem( Graphics g, PelteMex.Themes.Theme theme, int ctrlWidth )
			: base( new ThemeShapePicker( g, theme, ctrlWidth ) ) {}

		/// <summary>
		/// Accessor to the picker control contained by this tool strip item
		/// </summary>
		public ThemeShapePicker PickerControl
		{
			get
			{
				return this.Control as ThemeShapePicker;
			}
		}


		protected void OnItemSelected( PelteMex.Themes.ShapeType type )
		{
			CloseTopMenu();
			if ( ItemSelected != null )
				ItemSelected( type );
		}

		protected override void OnSubscribeControlEvents( Control control )
		{
			base.OnSubscribeControlEvents( control );
			PickerControl.ItemSelected += new ThemeShapePicker.ItemSelectedEvent( OnItemSelected );
		}

		protected override void OnUnsubscribeControlEvents( Control control )
		{
			base.OnUnsubscribeControlEvents( control );
			PickerControl.ItemSelected -= new ThemeShapePicker.ItemSelectedEvent( OnItemSelected );
		}

		public delegate void ItemSelectedEvent( PelteMex.Themes.ShapeType type );
	}


    public class ThemeGradientPickerToolStripItem : ThemePickerToolStripItem
    {
        public event ItemSelectedEvent ItemSelected;

		public ThemeGradientPickerToolStripItem( PelteMex.Themes.Theme theme ) : base( new ThemeGradientPicker( theme ) ) { }

		/// <summary>
		/// Only this gradient constructor clears margin and padding. The color pair is passed on
		/// unchanged, so null colors get the picker's defaults.
		/// </summary>
		public ThemeGradientPickerToolStripItem( PelteMex.Themes.Theme theme, Color? color1, Color? color2 )
			: base( new ThemeGradientPicker( theme, color1, color2 ) )
        {
            Margin = Padding.Empty;
            Padding = Padding.Empty;
        }

		/// <summary>
		/// This constructor and the next one keep the tool strip's default margin and padding.
		/// </summary>
		public ThemeGradientPickerToolStripItem( PelteMex.Themes.Theme theme, int ctrlWidth ) : base( new ThemeGradientPicker( theme, ctrlWidth ) ) { }

		public ThemeGradientPickerToolStripItem(PelteMex.Themes.Theme theme, Color? color1, Color? color2, int ctrlWidth) 
			: base(new ThemeGradientPicker(theme, color1, color2, ctrlWidth) ) { }

		/// <summary>
		/// Accessor to the picker control contained by this tool strip item
		/// </summary>
		public ThemeGradientPicker PickerControl
		{
			get
			{
				return this.Control as ThemeGradientPicker;
			}
		}


        protected void OnItemSelected(PelteMex.Themes.ThemeGradient gradient)
        {
            CloseTopMenu();
            if (ItemSelected != null)
                ItemSelected(gradient);
        }

        protected override void OnSubscribeControlEvents(Control control)
        {
            base.OnSubscribeControlEvents(control);
            PickerControl.ItemSelected += new ThemeGradientPicker.ItemSelectedEvent(OnItemSelected);
        }

        protected override void OnUnsubscribeControlEvents(Control control)
        {
            base.OnUnsubscribeControlEvents(control);
            PickerControl.ItemSelected -= new ThemeGradientPicker.ItemSelectedEvent(OnItemSelected);
        }

        public delegate void ItemSelectedEvent(PelteMex.Themes.ThemeGradient gradient);
    }

    public class ThemeLineStylePickerToolStripItem : ThemePickerToolStripItem
    {
        public event ItemSelectedEvent ItemSelected;

        /// <summary>
        /// The line style and line width hosts keep the tool strip's default margin and padding in
        /// every constructor.
        /// </summary>
        public ThemeLineStylePickerToolStripItem(PelteMex.Themes.Theme theme) : base(new ThemeLineStylePicker(theme)) { }

        public ThemeLineStylePickerToolStripItem(PelteMex.Themes.Theme theme, int ctrlWidth)
            : base(new ThemeLineStylePicker(theme, ctrlWidth)) { }


        /// <summary>
        /// Accessor to the picker control contained by this tool strip item
        /// </summary>
        public ThemeLineStylePicker PickerControl
        {
            get
            {
                return this.Control as ThemeLineStylePicker;
            }
        }

        protected void OnItemSelected(PelteMex.Themes.ThemeLineStyle style)
        {
            CloseTopMenu();
            if (ItemSelected != null)
                ItemSelected(style);
        }

        protected override void OnSubscribeControlEvents(Control control)
        {
            base.OnSubscribeControlEvents(control);
            PickerControl.ItemSelected += new ThemeLineStylePicker.ItemSelectedEvent(OnItemSelected);
        }

        protected override void OnUnsubscribeControlEvents(Control control)
        {
            base.OnUnsubscribeControlEvents(control);
            PickerControl.ItemSelected -= new ThemeLineStylePicker.ItemSelectedEvent(OnItemSelected);
        }

        public delegate void ItemSelectedEvent(PelteMex.Themes.ThemeLineStyle style);
    }

    public class ThemeLineWidthPickerToolStripItem : ThemePickerToolStripItem
    {
        public event ItemSelectedEvent ItemSelected;

        public ThemeLineWidthPickerToolStripItem(PelteMex.Themes.Theme theme) : base(new ThemeLineWidthPicker(theme)) { }

        /// <summary>
        /// A null lineWidths array reaches the picker unchanged, and the picker then uses its
        /// default widths 1 through 8.
        /// </summary>
        public ThemeLineWidthPickerToolStripItem(PelteMex.Themes.Theme theme, int[] lineWidths) : base(new ThemeLineWidthPicker(theme, lineWidths)) { }

        public ThemeLineWidthPickerToolStripItem(PelteMex.Themes.Theme theme, int ctrlWidth)
            : base(new ThemeLineWidthPicker(theme, ctrlWidth)) { }

        public ThemeLineWidthPickerToolStripItem(PelteMex.Themes.Theme theme, int[] lineWidths, int ctrlWidth)
            : base(new ThemeLineWidthPicker(theme, lineWidths, ctrlWidth)) { }

        /// <summary>
        /// Accessor to the picker control contained by this tool strip item
        /// </summary>
        public ThemeLineWidthPicker PickerControl
        {
            get
            {
                return this.Control as ThemeLineWidthPicker;
            }
        }

        protected void OnItemSelected(int lineWidth)
        {
            CloseTopMenu();
            if (ItemSelected != null)
                ItemSelected(lineWidth);
        }

        protected override void OnSubscribeControlEvents(Control control)
        {
            base.OnSubscribeControlEvents(control);
            PickerControl.ItemSelected += new ThemeLineWidthPicker.ItemSelectedEvent(OnItemSelected);
        }

        protected override void OnUnsubscribeControlEvents(Control control)
        {
            base.OnUnsubscribeControlEvents(control);
            PickerControl.ItemSelected -= new ThemeLineWidthPicker.ItemSelectedEvent(OnItemSelected);
        }

        public delegate void ItemSelectedEvent(int lineWidth);
    }
    /// <summary>
    /// Used to select the layout of a button.
    /// </summary>
    public class ButtonLayoutPicker : ThemePicker
    {
        #region member variables
        public event ItemSelectedEvent ItemSelected;
        #endregion

        #region constructors

        public ButtonLayoutPicker()
            : this(0)
        {
        }
        
        /// <summary>
        /// Passes null to the base, so no theme is used. It lays out one tile per SmartSymLayout
        /// value in rows.
        /// </summary>
        public ButtonLayoutPicker(int ctrlWidth)
            : base(null)
        {
            int xLayout = Margin;
            int yLayout = Margin;
            int height = 0;
            int width = Margin;
            // Each tile is the layout image width plus 4. This leaves the 2 pixels on each side
            // that LayoutItem.Draw insets by.
            int itemDim = PelteMex.DesignerCore.ThemeEditors.Resource.button_layout_top_left.Width + 4;

            // The default width fits three tiles per row. With tile size 36 and margin M the width
            // is 108 + 3M: the third tile ends at 108 + 3M and fits, and the fourth would end at
            // 144 + 4M and wraps.
            if (ctrlWidth <= 0)
                ctrlWidth = (itemDim + Margin) * 3;

            width = ctrlWidth;

            Rectangle rect = new Rectangle(xLayout, yLayout, itemDim, itemDim);
            // Height starts with one row (tile plus margin) and grows by the same step at each
            // wrap.
            height += itemDim + Margin;

            PelteMex.Atom.SmartSymLayout[] layouts = (PelteMex.Atom.SmartSymLayout[])Enum.GetValues(typeof(PelteMex.Atom.SmartSymLayout));
            string[] layoutStrings = Enum.GetNames(typeof(PelteMex.Atom.SmartSymLayout));
            for (int i = 0; i < layouts.Length; ++i)
            {
                // The wrap test comes before the tile is placed. A tile whose right edge would
                // pass ctrlWidth starts the next row at the left margin.
                if (rect.Right > ctrlWidth)
                {
                    rect.X = xLayout;
                    rect.Y += itemDim + Margin;
                    height += itemDim + Margin;
                }

                _items.Add(new LayoutItem(layoutStrings[i], rect, layouts[i]));

                rect.X += itemDim + Margin;
            }

            Size = new Size(width, height);
        }


        public static System.Drawing.Image ButtonLayoutImage(PelteMex.Atom.SmartSymLayout layout)
        {
            // Each listed layout maps to its own image, and any other value shows the freeform
            // image.
            switch (layout)
            {
                case Atom.SmartSymLayout.TopCenter:
                    return PelteMex.DesignerCore.ThemeEditors.Resource.button_layout_top_center;
                case Atom.SmartSymLayout.BottomCenter:
                    return PelteMex.DesignerCore.ThemeEditors.Resource.button_layout_bottom_center;
                case Atom.SmartSymLayout.LabelOnlyCenter:
                    return PelteMex.DesignerCore.ThemeEditors.Resource.button_layout_text_only;
                case Atom.SmartSymLayout.LabelLeftSymbolRight:
                    return PelteMex.DesignerCore.ThemeEditors.Resource.button_layout_label_left_symbol_right;
                case Atom.SmartSymLayout.LabelRightSymbolLeft:
                    return PelteMex.DesignerCore.ThemeEditors.Resource.button_layout_label_right_symbol_left;
                case Atom.SmartSymLayout.SymbolOnly:
                    return PelteMex.DesignerCore.ThemeEditors.Resource.button_layout_pic_only;
                default:
                    return PelteMex.DesignerCore.ThemeEditors.Resource.button_layout_freeform;
            }
        }

        protected LayoutItem CurItem()
        {
            // Returns null when no item is current. Only LayoutItem tiles are added, so the cast
            // holds.
            return _curItem < 0 ? null : (LayoutItem)_items[_curItem];
        }

        protected override void OnItemSelected()
        {
            if (ItemSelected != null)
            {
                LayoutItem item = CurItem();
                if (item != null)
                    ItemSelected(item.Layout);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }
        #endregion

        #region delegates
        public delegate void ItemSelectedEvent(PelteMex.Atom.SmartSymLayout layout);
        #endregion

        protected class LayoutItem : ThemePicker.PickerItem
        {
            public PelteMex.Atom.SmartSymLayout Layout;

            public LayoutItem(string name, Rectangle rect, PelteMex.Atom.SmartSymLayout layout)
                : base(name, rect)
            {
                Layout = layout;
            }

            public override void Draw(Graphics g)
            {
                Rectangle rect = Rect;
                rect.Inflate(-2, -2);

                // The image is stretched to the inset rectangle, and a null image leaves the tile
                // blank.
                System.Drawing.Image image = ButtonLayoutPicker.ButtonLayoutImage(Layout);
                if (image != null)
                    g.DrawImage(image, rect);
            }
        }
    }
    public class ButtonLayoutPickerToolStripItem : ThemePickerToolStripItem
    {
        public event ItemSelectedEvent ItemSelected;

        /// <summary>
        /// Both button layout hosts keep the default margin and padding. Without ctrlWidth, the
        /// picker uses its three-column default width.
        /// </summary>
        public ButtonLayoutPickerToolStripItem()
            : base(new ButtonLayoutPicker()) { }

        public ButtonLayoutPickerToolStripItem(int ctrlWidth)
            : base(new ButtonLayoutPicker(ctrlWidth)) { }

        /// <summary>
        /// Accessor to the picker control contained by this tool strip item
        /// </summary>
        public ButtonLayoutPicker PickerControl
        {
            get
            {
                return this.Control as ButtonLayoutPicker;
            }
        }

        /// <summary>
        /// As with most of the other hosts, the menu chain is hidden before ItemSelected is raised.
        /// </summary>
        protected void OnItemSelected(PelteMex.Atom.SmartSymLayout layout)
        {
            CloseTopMenu();
            if (ItemSelected != null)
                ItemSelected(layout);
        }

        protected override void OnSubscribeControlEvents(Control control)
        {
            base.OnSubscribeControlEvents(control);
            PickerControl.ItemSelected += new ButtonLayoutPicker.ItemSelectedEvent(OnItemSelected);
        }

        protected override void OnUnsubscribeControlEvents(Control control)
        {
            base.OnUnsubscribeControlEvents(control);
            PickerControl.ItemSelected -= new ButtonLayoutPicker.ItemSelectedEvent(OnItemSelected);
        }

        public delegate void ItemSelectedEvent(PelteMex.Atom.SmartSymLayout layout);
    }
}
