/*
 * Keeps an ordered list of pages, each wrapped in an entry that records whether the page is modal,
 * which atom had focus before it, and its offset and justification. Entries are added through an
 * overload that refuses a null page. Lookups are linear scans that match on the page reference,
 * its PageId or its PageRecord. Remove and Contains build on these searches, so when a page
 * appears twice the first matching entry wins.
 */
using PelteMex.Core;
using ProjectSys;
using System.Drawing;

namespace PelteMex.Atom
{
	/// <summary>
	/// This is an entry for a page that is in a PageList.
	/// </summary>
	public class PageListItem
	{
		public Page Page;
		public bool Modal;
		public Atom PrevFocus;
		public Point Offset;
		public HorizontalJust HJust;
		public VerticalJust VJust;

		public PageListItem(Page page, bool modal, Atom prevFocus, Point offset,
							HorizontalJust hJust, VerticalJust vJust)
		{
			Page = page;
			Modal = modal;
			PrevFocus = prevFocus;
			Offset = offset;
			HJust = hJust;
			VJust = vJust;
		}

		/// <summary>
		/// Chains to the three-argument form with no previous focus, which then fills in a zero
		/// offset and top-left justification.
		/// </summary>
		public PageListItem(Page page, bool modal) : this(page, modal, null)
		{ }

		public PageListItem(Page page, bool modal, Atom prevFocus) : 
			this(page, modal, prevFocus, new Point(0, 0), HorizontalJust.Left, VerticalJust.Top)
		{ }
	}

	/// <summary>
	/// This class represents a list of pages.
	/// </summary>
	public class PageList : System.Collections.Generic.List<PageListItem>
	{
		public PageListItem Add(Page page, bool modal, Atom prevFocus, Point offset,
			HorizontalJust hJust, VerticalJust vJust)
		{
			if (page == null)
				return null;
			// List.Add appends, so the new entry is the last element and can be returned by index.
			Add(new PageListItem(page, modal, prevFocus, offset, hJust, vJust));
			return this[Count - 1];
		}

		public bool Remove(Page page)
		{
			PageListItem item = Find(page);
			if (item == null)
				return false;
			return Remove(item);
		}

		public bool Contains(Page page)
		{
			if (Find(page) == null)
				return false;
			return true;
		}
		public bool Contains(int pageID)
		{
			if (Find(pageID) == null)
				return false;
			return true;
		}

		public PageListItem Find(Page page)
		{
			for (int i = 0; i < Count; i++)
			{
				PageListItem item = this[i];
				if (item.Page == page)
					return item;
			}
			return null;
		}
		public PageListItem Find(int pageID)
		{
			for (int i = 0; i < Count; i++)
			{
				PageListItem item = this[i];
				// Entries whose Page is null are skipped rather than dereferenced; the PageRecord
				// search below does the same.
				if (item.Page != null && item.Page.PageId == pageID)
					return item;
			}
			return null;
		}
		public PageListItem Find(MpsPage pageRec)
		{
			for (int i = 0; i < Count; i++)
			{
				PageListItem item = this[i];
				if (item.Page != null && item.Page.PageRecord == pageRec)
					return item;
			}
			return null;
		}
	}
}
