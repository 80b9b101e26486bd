using System;
using System.Windows.Forms;
using System.Drawing;

using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.ThemeEditors
{
	/// <summary>
	/// Summary description for ThemeSubClassPicker.
	/// </summary>
	public class ThemeSubClassPicker : ThemePicker
	{
		public delegate void ItemSelectedEvent(ThemeSubClassId id);
		public event ItemSelectedEvent ItemSelected;


		/// <summary>
		/// One preview tile; its bitmap is drawn at Rect's top-left without scaling.
		/// </summary>
		protected class SubClassItem : PickerItem
		{
			private Bitmap _bitmap;
			public ThemeSubClassId _id;


			public SubClassItem(string name, ThemeSubClassId id, Rectangle rect, Bitmap bitmap)
				: base(name, rect)
			{
				_id = id;
				_bitmap = bitmap;
			}

			public override void Draw(Graphics g)
			{
				g.DrawImage(_bitmap, Rect.Location);
			}
		}


		private ThemeClass _class;


		public ThemeSubClassPicker(Graphics g, Theme theme, ThemeClass themeClass, ThemeSubClassGroup[] groups)
			: this (g, theme, themeClass, 0, groups)
		{
		}


		/// <summary>
		/// Lays out previews group by group in rows of FrameSize plus 4 pixels, growing ctrlWidth
		/// if needed.
		/// </summary>
		public ThemeSubClassPicker(Graphics g, Theme theme, ThemeClass themeClass, int ctrlWidth, ThemeSubClassGroup[] groups)
			: base(theme)
		{
			// Init
			_class = themeClass;
			const int x0 = Margin;
			const int y0 = Margin;
			int height = 0;
			int imgSize = FrameSize;
			int width = Margin;

			// Use this size if none provided.
			if (ctrlWidth <= 0)
				ctrlWidth = DfltWidth;

			// By default, get all subclass groups.
			if (groups == null || groups.Length == 0)
				groups = (ThemeSubClassGroup[])Enum.GetValues(typeof(ThemeSubClassGroup));


			#region Calc max number of subclasses
			int maxCount = 0;
			foreach (ThemeSubClassGroup subClassGroup in groups)
			{
				foreach (ThemeClass.SubGroup subGroup in themeClass.Groups[subClassGroup].SubGroups)
				{
					if (subGroup.DisplayGroup && subGroup.SubClasses.Count > maxCount)
						maxCount = subGroup.SubClasses.Count;
				}
			}

			// Width widens to fit the longest displayed subgroup in one row. Example: 5 subclasses
			// give 4 + 5 * 44 = 224, above the default 200.
			int w = Margin + (maxCount * (imgSize + Margin));
			if (w > ctrlWidth)
				ctrlWidth = w;

			// Use the fake control width as our actual control width.
			width = ctrlWidth;
			#endregion


			#region Use a double buffer to hold each subclass preview.
			// One shared FrameSize buffer is reused; each preview is copied into its own Bitmap
			// before the next is drawn.
			AtomDC bitmap = new AtomDC();
			bitmap.Create(g, new Size(FrameSize, FrameSize));
			#endregion


			#region Create the subclass group titles and preview images
			Rectangle rect = new Rectangle(x0, y0, imgSize, imgSize);
			bool displayTitles = true;

			// groups cannot be empty here after the default filling above, so this branch does not
			// run.
			if (groups != null && groups.Length == 0)
				groups = null;

			// Find out if we really need titles.  If more than 1 group has anything
			// to display, then yes, we need titles.
			int titleCount = 0;
			foreach (ThemeSubClassGroup subClassGroup in groups)
			{
				if (themeClass.Groups[subClassGroup].SubGroups.Count > 0)
					titleCount++;
			}
			// Titles appear only when at least two groups have subgroups.
			if (titleCount < 2)
				displayTitles = false;

			// Run through each subclass group and
			// Create group titles (if more than one group).
			// And an item for each subclass (using a bitmap provided by the subclass).
			foreach (ThemeSubClassGroup subClassGroup in groups)
			{
				ThemeClass.Group group = themeClass.Groups[subClassGroup];
				// Add a title for the group
				bool firstSubClass = false;
				// A subgroup starts a new row when it, or the previous one, is a display group.
				bool prevHasTitle = false;

				// New row.
				rect.X = x0;
				rect.Y = height;

				foreach (ThemeClass.SubGroup subGroup in group.SubGroups)
				{
					// Add buffer between sub groups
					if (prevHasTitle || subGroup.DisplayGroup)
					{
						if (rect.X > x0)
						{
							rect.X = x0;
							rect.Y += FrameSize + Margin;
							height += FrameSize + Margin;
						}
					}

					foreach (ThemeSubClass subClass in subGroup.SubClasses)
					{
						// Add group title first...
						if (!firstSubClass)
						{
							firstSubClass = true;

							if (displayTitles)
							{
								_titles.Add(new TitleItem(height, ThemeClass.GetSubClassGroupName(subClassGroup)));
								rect.Y += TitleHeight + Margin;
								height += TitleHeight + Margin;
							}

							// The first subclass reserves the height of its row here; later rows
							// add their own height on wrap.
							height += (FrameSize + Margin);
						}

						// New row
						if (rect.Right > ctrlWidth)
						{
							rect.X = x0;
							rect.Y += FrameSize + Margin;
							height += FrameSize + Margin;
						}

						// Draw the subclass preview onto our double buffer
						bitmap.Graphics.Clear(Color.Transparent);
						// Preview is inset 2 pixels inside the frame to leave a margin around it.
						subClass.DrawPreview(bitmap, new Rectangle(2, 2, FrameSize - 4, FrameSize - 4), null, ControlState.Normal);

						// Add subclass to list and...
						// Copy subclass preview onto rect so we can use
						// it later for drawing.
						_items.Add(new SubClassItem(subClass.Name, subClass.Id, rect, new Bitmap(bitmap.GetBitmap())));

						rect.X += (FrameSize + Margin);
					}

					prevHasTitle = subGroup.DisplayGroup;
				}
			}
			#endregion

			this.Size = new Size(width, height);
		}


		protected SubClassItem CurItem()
		{
			if (_curItem >= 0)
				return (SubClassItem)_items[_curItem];
			return null;
		}


		/// <summary>
		/// ItemSelected gets only the subclass id of the hovered item.
		/// </summary>
		protected override void OnItemSelected()
		{
			if (this.ItemSelected != null)
			{
				SubClassItem item = this.CurItem();
				if (item != null)
					ItemSelected(item._id);
			}
		}


		private bool FindGroup(ThemeSubClassGroup val, ThemeSubClassGroup[] groups)
		{
			bool found = false;
			for (int i = 0; i < groups.Length; ++i)
			{
				if (groups[i] == val)
				{
					found = true;
					break;
				}
			}
			return found;
		}
	}
}
