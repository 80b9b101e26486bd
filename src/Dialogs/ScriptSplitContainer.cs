/*
 * Split container that watches whether Panel1's scroll bars appear or disappear when the container
 * is resized. It raises a separate added or removed event for each axis.
 */
using System;
using System.Windows.Forms;

namespace PelteMex.Dialogs
{
	public class ScriptSplitContainer : SplitContainer
	{
		public event EventHandler HScrollAdded;
		public event EventHandler VScrollAdded;
		public event EventHandler HScrollRemoved;
		public event EventHandler VScrollRemoved;

		/// <summary>
		/// Picks the added or removed event from the new visibility; with no subscriber, nothing is
		/// raised.
		/// </summary>
		protected void OnHScrollChanged(bool exists)
		{
			if (exists)
			{
				if (HScrollAdded != null)
				{
					HScrollAdded(this, EventArgs.Empty);
				}
			}
			else
			{
				if (HScrollRemoved != null)
				{
					HScrollRemoved(this, EventArgs.Empty);
				}
			}
		}

		protected void OnVScrollChanged(bool exists)
		{
			if (exists)
			{
				if (VScrollAdded != null)
				{
					VScrollAdded(this, EventArgs.Empty);
				}
			}
			else
			{
				if (VScrollRemoved != null)
				{
					VScrollRemoved(this, EventArgs.Empty);
				}
			}
		}

		protected override void OnResize(EventArgs e)
		{
			// Visibility is sampled before base.OnResize because the base resize can re-lay out
			// Panel1 and show or hide its scroll bars; comparing afterward fires events only on an
			// actual change.
			bool vscroll = this.Panel1.VerticalScroll.Visible;
			bool hscroll = this.Panel1.HorizontalScroll.Visible;
			base.OnResize(e);

			if (vscroll != this.Panel1.VerticalScroll.Visible)
			{
				OnVScrollChanged(Panel1.VerticalScroll.Visible);
			}
			if (hscroll != this.Panel1.HorizontalScroll.Visible)
			{
				OnHScrollChanged(Panel1.HorizontalScroll.Visible);
			}
		}
	}
}
